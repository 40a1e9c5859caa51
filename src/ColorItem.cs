/*
 * Shows one selectable exchange option inside a row. Init wires the button to broadcast this
 * item's id on "ColorItemsClicked", and it also subscribes this item to that same event, so a
 * click on any item highlights the matching item and unhighlights the rest. Init must run before
 * UpdateItemId or UpdateSelect, because both use the two images that Init looks up.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;

/// <summary>
/// 用来做颜色兑换
/// </summary>
public class ColorItem : MonoBehaviour {

    /// <summary>
    /// -1 marks an empty slot: UpdateItemId hides the object and skips the config lookup.
    /// </summary>
    public int mItemId = -1;

    private GameObject mSelectObj;

    private GameObject mUnselectObj;

    public bool mIsInited = false;

    public void Init()
    {
        UIUtils.AddBtnCallback(gameObject, "Button", (object obj) => {
            EventKit.Broadcast("ColorItemsClicked", mItemId);
        });
        EventKit.Subscribe<int>("ColorItemsClicked", UpdateSelect);

        mSelectObj = UIUtils.GetChildByName(gameObject, "Image_select");
        mUnselectObj = UIUtils.GetChildByName(gameObject, "Image_unselect");
        mIsInited = true;
    }

    public void UpdateItemId(int id)
    {
        // Every id change resets the item to unselected, so a reused item never keeps an old
        // highlight.
        mSelectObj.SetActive(false);
        mUnselectObj.SetActive(true);
        mItemId = id;
        gameObject.SetActive(mItemId != -1);
        if (mItemId == -1)
        {
            return;
        }
        JObject item = UIHelper.GetExchangeCfg(mItemId);
        UIUtils.UpdateText(gameObject, "Text_name", (string)item["name2"]);
    }

    private void OnDestroy()
    {
        EventKit.Unsubscribe<int>("ColorItemsClicked", UpdateSelect);
    }

    private void UpdateSelect(int id)
    {
        // For example, a broadcast of 7 selects only the item whose mItemId is 7, and the others
        // show their unselected image.
        bool isSelected = id == mItemId;
        mSelectObj.SetActive(isSelected);
        mUnselectObj.SetActive(!isSelected);
    }
}
