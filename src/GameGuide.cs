/*
 * Shows the first-run guide; closing it broadcasts splashFinished, so Game starts play, and then
 * closes the page.
 */
using Newtonsoft.Json;
using PribeZa.UI;
using UnityEngine;
using UnityEngine.Events;

public class GameGuide : TTUIPage
{
    private GameObject mLightImageGO;

    public GameGuide():base(UIType.PopUp, UIMode.DoNothing,UICollider.None)
    {
        uiPath = "Prefabs/Game/Panel_GameGuide";
    }

    public override void Awake(GameObject go)
    {
        UIUtils.AddBtnCallback(gameObject, "Button_Close", Close);
    }

    private void Close()
    {
        EventKit.Broadcast("splashFinished");
        GoBack();
    }
}
