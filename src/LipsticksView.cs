/*
 * Lists the player's reward orders in three tabs by status. OnEnter broadcasts
 * "UpdateLipstickData", and GetListDatas handles that event by requesting the list from
 * GetRewardList. InitUIData sorts the response into three JObjects and opens tab 0. SelectView
 * fills the chosen tab and restyles the buttons; all three fill methods share one ListLayout and
 * mNoALert. Rows in tab 0 toggle an isSelected flag on their order object. OnConfirmOrder passes
 * the flagged orders to ConfirmOrderView, whose success broadcasts the same event so this list
 * reloads.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using PribeZa.UI;
using UnityEngine;
using UnityEngine.UI;

public class LipsticksView: TTUIPage
{
    private GameObject mNoALert;
    /// <summary>
    /// Index 0, 1 and 2 match the tab buttons and the SelectView argument. The order of the Add
    /// calls in Awake defines that mapping.
    /// </summary>
    private List<Action> mSubViewActions = new List<Action>();

    /// <summary>
    /// The keys are the response's keys and the values are the response's order objects. The
    /// isSelected flags written by the rows live on those objects until the next reload clears
    /// them.
    /// </summary>
    private JObject mUnShipData = JObject.Parse("{}");
    private JObject mOnShipData = JObject.Parse("{}");
    private JObject mShippedData = JObject.Parse("{}");

    public LipsticksView() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Player/Panel_Lipsticks";
    }

    public override void Awake(GameObject go)
    {
        mNoALert = UIUtils.GetChildByName(gameObject, "Text_NoAlert");
        UIUtils.AddBtnCallback(go, "Button_Close", GoBack);
        UIUtils.AddBtnCallback(go, "Button1", SelectView, 0);
        UIUtils.AddBtnCallback(go, "Button2", SelectView, 1);
        UIUtils.AddBtnCallback(go, "Button3", SelectView, 2);

        mSubViewActions.Add(InitUnshipList);
        mSubViewActions.Add(InitOnShipList);
        mSubViewActions.Add(InitShippedList);

        // The subscription is paired with the Unsubscribe in OnDestroy, so a destroyed page stops
        // reloading.
        EventKit.Subscribe("UpdateLipstickData", GetListDatas);
        UIUtils.AddBtnCallback(gameObject, "Button_getmore", OnConfirmOrder);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        EventKit.Unsubscribe("UpdateLipstickData", GetListDatas);
    }

    private void OnConfirmOrder()
    {
        JArray orderInfos = JArray.Parse("[]");

        foreach (var info in mUnShipData)
        {
            JObject item = (JObject)info.Value;
            // An order with no flag counts as unselected, so untouched rows are skipped.
            if (item["isSelected"]!=null && (bool)item["isSelected"])
            {
                orderInfos.Add(item);
            }
        }

        if(orderInfos.Count<=0)
        {
            Global.mToastMgr.CreatToast("当前没有选择任何订单！");
            return;
        }

        // The selected orders become m_data of ConfirmOrderView, which reads goods_id and order_id
        // from each one.
        Global.mUIMgr.OpenPopUI("ConfirmOrderView", orderInfos);
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // Reloading by broadcast, rather than calling GetListDatas directly, also triggers any
        // other subscriber to this event.
        EventKit.Broadcast("UpdateLipstickData");
    }

    private void GetListDatas()
    {
        Global.mNetHelper.GetRewardList(InitUIData);
    }

    void SelectView(object index)
    {
        // The index arrives boxed from the button callback, so a non-int value would throw here.
        var idx = (int)index;
        for (int i = 0; i <= 2; i++)
        {
            if (idx == i)
            {
                mSubViewActions[i]();
                UIUtils.UpdateBtnSprite(gameObject, "Button" + (i + 1), "Textures/common/list_tab1");
                // The active tab gets the list_tab1 sprite and a highlight colour; the others get
                // a white background and a grey of 128/255 on each channel.
                UIUtils.GetUI<Text>(gameObject, "Text_" + (i + 1)).color = new Color(1, 18.0f / 255, 146.0f / 255);
            }
            else
            {
                UIUtils.UpdateBtnSprite(gameObject, "Button" + (i + 1), "Textures/common/white_bg");
                UIUtils.GetUI<Text>(gameObject, "Text_" + (i + 1)).color = new Color(128.0f / 255, 128.0f/255, 128.0f/255);
            }

            // Button_getmore is visible only on tab 0, the only tab whose rows can be selected.
            UIUtils.GetChildByName(gameObject,"Button_getmore").SetActive(idx==0);
        }
    }

    void InitUIData(JObject itemDatas)
    {
        // All three sets are emptied before refilling. Otherwise a reload would re-add existing
        // keys, and JObject.Add throws on a duplicate key.
        mUnShipData.RemoveAll();
        mOnShipData.RemoveAll();
        mShippedData.RemoveAll();

        foreach (var item in itemDatas)
        {
            JObject info = (JObject)item.Value;
            // A missing status makes the int cast throw, and any status other than 0, 1 or 2 is
            // dropped from every tab.
            switch ((int)info["status"])
            {
                case 0:
                    mUnShipData.Add(item.Key, info);
                    break;
                case 1:
                    mOnShipData.Add(item.Key, info);
                    break;
                case 2:
                    mShippedData.Add(item.Key, info);
                    break;
                default:
                    break;
            }
        }

        InitUnshipList();
        // SelectView(0) runs InitUnshipList again through mSubViewActions[0] and also applies the
        // tab styling.
        SelectView(0);
    }

    private void InitUnshipList()
    {
        var itemsLayout = UIUtils.GetChildByName(gameObject, "ListLayout");
        var itemTpl = UIUtils.GetChildByName(gameObject, "UnShipItem");
        UIUtils.RemoveAllChildren(itemsLayout);
        // The empty-list notice is shown only when this tab has no orders.
        mNoALert.SetActive(mUnShipData.Count == 0);
        foreach (var item in mUnShipData)
        {
            JObject itemData = (JObject)item.Value;
            JObject exchangeCfg = UIHelper.GetExchangeCfg((int)itemData["goods_id"]);

            GameObject itemObj = GameObject.Instantiate(itemTpl);
            itemObj.SetActive(true);
            itemObj.transform.SetParent(itemsLayout.transform);
            itemObj.transform.localScale = new Vector3(1, 1, 1);

            // The lambda captures this iteration's itemData and itemObj, so each row toggles its
            // own order. A missing or false flag becomes true and a true flag becomes false, and
            // the checkbox image then follows the new value.
            UIUtils.AddBtnCallback(itemObj, "Button_select", () => {
                if (itemData["isSelected"] == null || !(bool)itemData["isSelected"])
                {
                    itemData["isSelected"] = true;
                }
                else
                {
                    itemData["isSelected"] = false;
                }
                bool isSelected = (bool)itemData["isSelected"];
                if (isSelected)
                {
                    UIUtils.UpdateImage(itemObj, "Image_check", "Textures/playerinfo/checkBox_2");
                }
                else
                {
                    UIUtils.UpdateImage(itemObj, "Image_check", "Textures/playerinfo/checkBox_1");
                }
            });

            UIUtils.UpdateText(itemObj, "Text_name", (string)exchangeCfg["name1"]);
            UIUtils.UpdateText(itemObj, "Text_desc", (string)itemData["create_time"]);
            UIUtils.UpdateImage(itemObj, "Image_Icon", (string)exchangeCfg["icon"]);
        }
    }

    private void InitOnShipList()
    {
        var itemsLayout = UIUtils.GetChildByName(gameObject, "ListLayout");
        var itemTpl = UIUtils.GetChildByName(gameObject, "OnShipItem");
        UIUtils.RemoveAllChildren(itemsLayout);
        mNoALert.SetActive(mOnShipData.Count == 0);
        foreach (var item in mOnShipData)
        {
            JObject itemData = (JObject)item.Value;
            JObject exchangeCfg = UIHelper.GetExchangeCfg((int)itemData["goods_id"]);

            GameObject itemObj = GameObject.Instantiate(itemTpl);
            itemObj.SetActive(true);
            itemObj.transform.SetParent(itemsLayout.transform);
            itemObj.transform.localScale = new Vector3(1, 1, 1);

            UIUtils.UpdateText(itemObj, "Text_name", (string)exchangeCfg["name1"]);
            // Rows in this tab show a fixed status text instead of a field from the order.
            UIUtils.UpdateText(itemObj, "Text_desc", "订单处理中......");
            UIUtils.UpdateImage(itemObj, "Image_Icon", (string)exchangeCfg["icon"]);
        }

    }

    private void InitShippedList()
    {
        var itemsLayout = UIUtils.GetChildByName(gameObject, "ListLayout");
        // The shipped tab reuses the OnShipItem template and puts express_no in the description
        // line.
        var itemTpl = UIUtils.GetChildByName(gameObject, "OnShipItem");
        UIUtils.RemoveAllChildren(itemsLayout);
        mNoALert.SetActive(mShippedData.Count == 0);
        foreach (var item in mShippedData)
        {
            JObject itemData = (JObject)item.Value;
            JObject exchangeCfg = UIHelper.GetExchangeCfg((int)itemData["goods_id"]);

            GameObject itemObj = GameObject.Instantiate(itemTpl);
            itemObj.SetActive(true);
            itemObj.transform.SetParent(itemsLayout.transform);
            itemObj.transform.localScale = new Vector3(1, 1, 1);

            UIUtils.UpdateText(itemObj, "Text_name", (string)exchangeCfg["name1"]);
            UIUtils.UpdateText(itemObj, "Text_desc", (string)itemData["express_no"]);
            UIUtils.UpdateImage(itemObj, "Image_Icon", (string)exchangeCfg["icon"]);
        }
    }
}
