/*
 * Shows the player's lottery win. OnEnter takes the lotteryWinInfo response that Duobao opens it
 * with and reads the first winInfo entry. It shows that entry's period and winning code, plus the
 * item name and image from local config.
 */
using UnityEngine;
using Text = UnityEngine.UI.Text;
using PribeZa.UI;
using PribeZa.Tool;
using PribeZa.DesignPattern;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

/**
 * 获奖详情 
 */
public class DBWinDetail : PribeZa.UI.TTUIPage
{
    public DBWinDetail()
        : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Duobao/Panel_DBWinDetail";
    }

    public override void Awake(GameObject go)
    {
        UIUtils.AddBtnCallback(gameObject, "Button_Close", GoBack);
    }

    public override void OnEnter()
    {
        base.OnEnter();
        var data = (JObject) m_data;

        var winInfo = (JArray) data["winInfo"];
        // Expects winInfo to hold at least one entry; only the first win is displayed even if
        // several are returned.
        JObject firstWin = (JObject) winInfo[0];
        var itemJson = UIHelper.GetOneWinData((string) firstWin["id"]);

        UIUtils.UpdateText(gameObject, "Text_qihao", "期号：" + (string) firstWin["pi"]);
        UIUtils.UpdateText(gameObject, "Text_code", "中奖号码：" + (string) firstWin["wc"]);
        UIUtils.UpdateText(gameObject, "Text_name", (string) itemJson["name_title"]);
        UIUtils.UpdateImage(gameObject, "Image_item", (string) itemJson["img"]);
    }
}
