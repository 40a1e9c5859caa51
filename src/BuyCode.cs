/*
 * Lets the player spend points on lottery codes for one treasure item. OnEnter reads the item's
 * server detail from m_data and looks up its local config by id. It shows the per-code price, the
 * remaining codes and the image, then preselects the first quantity button. UpdateSelect recolors
 * the four quantity buttons, and recolors the confirm button by whether the score covers the
 * total. OnBuyCode repeats that check and sends the purchase. On success it updates the player,
 * opens BuySuccess with the enriched response and broadcasts OnUpdateCode so the lottery list
 * refetches.
 */
using UnityEngine;
using Text = UnityEngine.UI.Text;
using PribeZa.UI;
using PribeZa.Tool;
using PribeZa.DesignPattern;
using Newtonsoft.Json.Linq;

/**
 * 购买夺宝码
 */
public class BuyCode : PribeZa.UI.TTUIPage
{
    private JObject mItemDetail;
    private JObject mItemLocalData;
    private int mSelectIndex = 1;
    /// <summary>
    /// Quantities indexed by button number 1 to 4; index 0 is never selected by the buttons wired
    /// in Awake.
    /// </summary>
    private int[] mNums = new[] {0, 1, 10, 50, 100};

    public BuyCode()
        : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Duobao/Panel_BuyCode";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        UIUtils.AddBtnCallback(gameObject, "Button_Close", GoBack);
        UIUtils.AddBtnCallback(gameObject, "Button1", UpdateSelect, 1);
        UIUtils.AddBtnCallback(gameObject, "Button2", UpdateSelect, 2);
        UIUtils.AddBtnCallback(gameObject, "Button3", UpdateSelect, 3);
        UIUtils.AddBtnCallback(gameObject, "Button4", UpdateSelect, 4);
        UIUtils.AddBtnCallback(gameObject, "Button_ok", OnBuyCode);
    }

    public override void OnEnter()
    {
        base.OnEnter();
        mItemDetail = (JObject) m_data;
        mItemLocalData = UIHelper.GetOneWinData((string) mItemDetail["id"]);
        UIUtils.UpdateText(gameObject, "Text_price",
            $"<size=40>{(string) mItemLocalData["code_price"]}</size>积分=1夺宝码");

        // Remaining codes are total tickets minus sold ones, e.g. 100 − 37 gives 63.
        int remainCodes = ((int) mItemDetail["totalTicketNum"] - (int) mItemDetail["soldTicketNum"]);
        UIUtils.UpdateText(gameObject, "Text_remine_code", $"剩余{remainCodes}个夺宝码");
        UIUtils.UpdateImage(gameObject, "Image_item", (string) mItemLocalData["img"]);
        UpdateSelect(1);
    }

    // 选择购买份数
    void UpdateSelect(object index)
    {
        mSelectIndex = (int) index;
        for (int i = 1; i <= 4; i++)
        {
            if (i == mSelectIndex)
            {
                UIUtils.UpdateBtnSprite(gameObject, "Button" + i, "Textures/common/com_frame_red");
            }
            else
            {
                UIUtils.UpdateBtnSprite(gameObject, "Button" + i, "Textures/common/com_bg_gray_round");
            }
        }

        // Price per code times the chosen quantity: with code_price 20 and Button3 selected, 20 ×
        // 50 = 1000 points.
        var total = (int) mItemLocalData["code_price"] * mNums[mSelectIndex];
        bool enoughJifen = (int) Global.mPlayer["score"] >= total;
        UIUtils.UpdateText(gameObject, "Text_total", $"合计:<size=46><color=#F25723>{total}积分</color></size>");
        UIUtils.UpdateText(gameObject, "Text_remian_jifen", "剩余积分：" + (string) Global.mPlayer["score"]);
        var pngPath = enoughJifen ? "Textures/common/com_red_btn_small" : "Textures/common/com_grey_btn_small";
        UIUtils.UpdateBtnSprite(gameObject, "Button_ok", pngPath);
    }

    private void OnBuyCode()
    {
        var total = (int) mItemLocalData["code_price"] * mNums[mSelectIndex];
        // The confirm button is only given a grey sprite when points are short, not disabled, so
        // the purchase path checks the score again here.
        if ((int) Global.mPlayer["score"] < total)
        {
            Global.mToastMgr.CreatToast("积分不足！");
            return;
        }

        var msgData = JObject.Parse("{}");
        msgData.Add("treasureId", mItemDetail["id"]);
        msgData.Add("changeNum", mNums[mSelectIndex]);
        Global.mNetHelper.DoCommonRes("lotteryBuyTicket", msgData, resp =>
        {
            var errCode = (int) resp["errorCode"];
            if (errCode == 0)
            {
                Global.mPlayer.UpdateData(resp);
                // BuySuccess reads itemLocalData and compares BuyNum, the requested count, with
                // the response's own changeNum to choose its toast.
                resp.Add("itemLocalData", mItemLocalData);
                resp.Add("BuyNum", msgData["changeNum"]);
                Global.mUIMgr.OpenPopUI("BuySuccess", resp);
                EventKit.Broadcast("OnUpdateCode", JArray.Parse("[]"));
                GoBack();
            }
            else
            {
                Global.mToastMgr.CreatToast("未购买成功");
            }
        });
    }
}
