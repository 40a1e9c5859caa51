/*
 * Popup of goods pictures. Each time it is entered, it clears the scroll content and clones the
 * Image_pic template once per URL in m_data. Each clone's Image is handed to AsyncImgLoader to
 * fill.
 */
using Newtonsoft.Json.Linq;
using PribeZa.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The goods pictures: one picture a URL of m_data (a JArray), loaded by AsyncImgLoader.
/// </summary>
public class GoodsDetailView : TTUIPage
{
    private GameObject mPicItem;

    public GoodsDetailView() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Main/Panel_GoodsDetail";
    }

    public override void Awake(GameObject go)
    {
        UIUtils.AddBtnCallback(gameObject, "Button_Close", GoBack);
        mPicItem = UIUtils.GetChildByName(gameObject, "Image_pic");
    }

    public override void OnEnter()
    {
        Transform content = UIUtils.GetUI<ScrollRect>(gameObject, "Scr_pics").content;
        // Clearing first stops pictures from an earlier opening from piling up. An empty array
        // leaves the list empty.
        UIUtils.RemoveAllChildren(content.gameObject);
        foreach (JToken url in (JArray)m_data)
        {
            GameObject pic = Instantiate(mPicItem) as GameObject;
            pic.transform.SetParent(content, false);
            pic.SetActive(true);
            Global.mAsyncImgLoader.SetAsyncImage((string)url, pic.GetComponent<Image>());
        }
    }
}
