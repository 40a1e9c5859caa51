using Newtonsoft.Json.Linq;
using PribeZa.UI;
using UnityEngine;

/// <summary>
/// Shows the level number, then lets Game start play through "splashFinished".
/// </summary>
public class GameSplash : TTUIPage
{
    public GameSplash() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Game/Panel_Splash";
    }

    public override void OnEnter()
    {
        UIUtils.UpdateText(gameObject, "Text_level", string.Format("第{0}关", ((JObject)m_data)["level"]));
        TimersManager.SetTimerOnce(this, 1.5f, Finish);
    }

    private void Finish()
    {
        GoBack();
        EventKit.Broadcast("splashFinished");
    }
}
