using Newtonsoft.Json.Linq;
using PribeZa.UI;
using UnityEngine;

/// <summary>
/// Hosts the Game component; hands it the start data and closes on "CloseGame".
/// </summary>
public class GameView : TTUIPage
{
    public GameView() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Game/Panel_Game";
    }

    public override void Awake(GameObject go)
    {
        EventKit.Subscribe("CloseGame", GoBack);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        EventKit.Unsubscribe("CloseGame", GoBack);
    }

    public override void OnEnter()
    {
        EventKit.Broadcast("startParams", (JObject)m_data);
    }
}
