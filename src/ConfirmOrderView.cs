/*
 * Popup for confirming shipment of orders the user selected; m_data must be a JArray of order
 * objects. OnEnter shows the saved address from PlayerPrefs and builds one row per order. The page
 * subscribes to "updateAdress", so saving in AddressView (opened from the address button)
 * refreshes the address block. OnConfirm packs the address, player fields and order ids into a
 * request for ResSendOrder. On success it closes and broadcasts "UpdateLipstickData" so the order
 * list reloads.
 */
using DG.Tweening;
using Newtonsoft.Json.Linq;
using System;
using PribeZa.UI;
using UnityEngine;

public class ConfirmOrderView : TTUIPage
{
    public ConfirmOrderView() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Player/Panel_ConfirmOrder";
    }

    public override void Awake(GameObject go)
    {
        UIUtils.AddBtnCallback(gameObject, "Button_Close", GoBack);
        UIUtils.AddBtnCallback(gameObject, "Button_confirm", OnConfirm);
        UIUtils.AddBtnCallback(gameObject, "Button_address", OnOpenAddress);
        // The subscription made here is paired with the Unsubscribe in OnDestroy. Without that
        // pairing, a destroyed page would still receive the event.
        EventKit.Subscribe("updateAdress", SetAddressDetail);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        EventKit.Unsubscribe("updateAdress", SetAddressDetail);
    }

    public override void OnEnter()
    {
        base.OnEnter();
        SetAddressDetail();
        UpdateLayout();
    }
    private void OnOpenAddress()
    {
        Global.mUIMgr.OpenPopUI("AddressView", null);
    }

    /// <summary>
    /// Exactly one of the two children is shown: NoAddress when nothing is saved, AddressDetail
    /// otherwise. Name and phone share one line, and city and detail share the other.
    /// </summary>
    private void SetAddressDetail()
    {
        bool hasAddress = PlayerPrefs.HasKey("playerAddress");
        var txtNoAddress = UIUtils.GetChildByName(gameObject, "NoAddress");
        var txtAddressDetail = UIUtils.GetChildByName(gameObject, "AddressDetail");
        txtNoAddress.SetActive(!hasAddress);
        txtAddressDetail.SetActive(hasAddress);
        if (hasAddress)
        {
            JObject addressInfo = JObject.Parse(PlayerPrefs.GetString("playerAddress"));
            UIUtils.UpdateText(gameObject, "Text_info", "收件人:"+addressInfo["name"] + "     "+addressInfo["phone"]);
            UIUtils.UpdateText(gameObject, "Text_detail", "收货地址:" + addressInfo["city"] + "  " + addressInfo["detail"]);
        }
    }

    /// <summary>
    /// The layout is cleared first, so calling this again on each OnEnter does not stack rows. The
    /// template child itself is only cloned, and each clone is activated.
    /// </summary>
    private void UpdateLayout()
    {
        var itemsLayout = UIUtils.GetChildByName(gameObject, "OdersLayout");
        var itemTpl = UIUtils.GetChildByName(gameObject, "Ordersitem");
        UIUtils.RemoveAllChildren(itemsLayout);
        JArray itemDatas = (JArray)m_data;

        foreach (JToken item in itemDatas)
        {
            JObject itemData = (JObject)item;
            var exchangeCfg = UIHelper.GetExchangeCfg((int)itemData["goods_id"]);

            GameObject itemObj = GameObject.Instantiate(itemTpl);
            itemObj.SetActive(true);
            itemObj.transform.SetParent(itemsLayout.transform);
            // SetParent keeps world scale by default, so the local scale is reset to 1 to match
            // the layout.
            itemObj.transform.localScale = new Vector3(1, 1, 1);

            string orderId = (string)itemData["order_id"];

            UIUtils.UpdateText(itemObj, "Text_name", (string)exchangeCfg["name1"]);
            // Only the last 15 characters of the id are shown. For a 20-character id, that is
            // characters 5 to 19. Ids must be at least 15 characters long, because a shorter one
            // gives Substring a negative start and it throws.
            UIUtils.UpdateText(itemObj, "Text_orderid", "订单号："+orderId.Substring(orderId.Length-15));
            UIUtils.UpdateImage(itemObj, "Image_Icon", (string)exchangeCfg["icon"]);
        }
    }

    private void OnConfirm()
    {
        bool hasAddress = PlayerPrefs.HasKey("playerAddress");
        // Confirming needs a saved address, because the request fields below come from it.
        if (!hasAddress)
        {
            Global.mToastMgr.CreatToast("请先填写地址后再确认订单");
            return;
        }

        JObject sendData = JObject.Parse("{}");
        JObject playerAddress = JObject.Parse(PlayerPrefs.GetString("playerAddress"));

        sendData.Add("userId", Global.mPlayer["userId"]);
        sendData.Add("phone", playerAddress["phone"]);
        sendData.Add("receiveName", playerAddress["name"]);
        // City and detail are joined with no separator into one address string.
        sendData.Add("address", (string)playerAddress["city"]+(string)playerAddress["detail"]);
        sendData.Add("unionid", Global.mPlayer["unionId"]);
        sendData.Add("seed", Global.mPlayer["seed"]);

        JArray orderIdArr = JArray.Parse("[]");
        JArray itemDatas = (JArray)m_data;
        // Each element is cast to JObject, so a non-object element in m_data throws.
        foreach (JObject item in itemDatas)
        {
            orderIdArr.Add((string)item["order_id"]);
        }

        sendData.Add("orderId", orderIdArr);


        JObject jsonData = JObject.Parse("{}");
        // The request object is serialized to JSON text and nested as a string under "Info", not
        // as a nested object.
        jsonData.Add("Info", sendData.ToString());

        Global.mNetHelper.ResSendOrder(jsonData, (resp)=> {
            // This response carries its result under "code", and any nonzero value is shown in the
            // failure toast.
            int errorCode = (int)resp["code"];
            if (errorCode==0)
            {
                Global.mToastMgr.CreatToast("下单成功");
                GoBack();
                EventKit.Broadcast("UpdateLipstickData");
            }
            else
            {
                Global.mToastMgr.CreatToast("下单失败，ErrorCode:" + errorCode);
            }
        });
    }
}
