/*
 * Win popup that takes lipsCfg from m_data, looks up the prize's display name in propCfg and shows
 * it with the item image. Skip closes the popup, then broadcasts CloseGame so GameView closes too.
 */
using Newtonsoft.Json.Linq;
using PribeZa.UI;
using UnityEngine;

/// <summary>
/// Win popup: shows the prize won; skip goes back to the hall.
/// </summary>
public class GameWin : TTUIPage
{
    public GameWin() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Game/Panel_Win";
    }

    public override void Awake(GameObject go)
    {
        UIUtils.AddBtnCallback(gameObject, "Button_skip", GoHall);
    }

    public override void OnEnter()
    {
        JObject lipsCfg = (JObject)((JObject)m_data)["lipsCfg"];
        JObject cfg = UIHelper.GetExchangeCfg((int)lipsCfg["id"]);
        UIUtils.UpdateText(gameObject, "Text_name", cfg == null ? string.Empty : (string)cfg["name2"]);
        UIUtils.UpdateImage(gameObject, "Image_item", (string)lipsCfg["img"]);
    }

    private void GoHall()
    {
        GoBack();
        EventKit.Broadcast("CloseGame");
    }
}
