using System;
using PribeZa.UI;
using UnityEngine;

/// <summary>
/// End of a trial run: play the trial again or go back to the hall.
/// </summary>
public class TestOver : TTUIPage
{
    public TestOver() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Game/Panel_TestOver";
    }

    public override void Awake(GameObject go)
    {
        UIUtils.AddBtnCallback(gameObject, "Button_play_again", () => { EventKit.Broadcast<Action>("continuePlay", GoBack); });
        UIUtils.AddBtnCallback(gameObject, "Button_skip", () =>
        {
            GoBack();
            EventKit.Broadcast("CloseGame");
        });
    }
}
