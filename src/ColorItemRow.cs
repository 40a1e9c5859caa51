/*
 * Fills a row of two ColorItem children from a JArray of exchange ids. It initializes each child
 * the first time it is seen, because the mIsInited flag survives reuse. The first id always fills
 * slot one, and the second slot is hidden through the -1 id unless a second id is given.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;

/// <summary>
/// 颜色兑换行
/// </summary>
public class ColorItemRow : MonoBehaviour {

    JArray mParams;

    int mId1;

    int mId2;

    public void Init()
    {

    }

    public void InitData(JArray data)
    {
        mParams = data;
        if (mParams == null)
        {
            Debug.LogError("------null== mParams----");
            return;
        }

        ColorItem item1 = UIUtils.GetChildByName(gameObject, "Exchange_coloritem1").GetComponent<ColorItem>();
        ColorItem item2 = UIUtils.GetChildByName(gameObject, "Exchange_coloritem2").GetComponent<ColorItem>();
        if (!item1.mIsInited)
        {
            item1.Init();
        }
        if (!item2.mIsInited)
        {
            item2.Init();
        }

        // The first element is read without a count check, so the row expects at least one id.
        mId1 = (int)mParams[0];
        item1.UpdateItemId(mId1);

        // Only exactly two ids fill the second slot; for example, [5] shows item 5 and hides the
        // second item, while [5,7] shows both.
        if (mParams.Count == 2)
        {
            mId2 = (int)mParams[1];
            item2.UpdateItemId(mId2);
        } else
        {
            item2.UpdateItemId(-1);
        }
    }
}
