using PribeZa.UI;
using UnityEngine;

/// <summary>
/// The terms of use, opened from KeFuView.
/// </summary>
public class AgreementView : TTUIPage
{
    public AgreementView() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Player/Panel_Agreement";
    }

    public override void Awake(GameObject go)
    {
        UIUtils.AddBtnCallback(gameObject, "Button_Close", GoBack);
    }
}
