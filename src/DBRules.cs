/*
 * Rules popup that loads its prefab and wires only the close button to GoBack; it reads no data.
 */
using UnityEngine;
using PribeZa.UI;
using Newtonsoft.Json.Linq;
using PribeZa.DesignPattern;

/**
 * 规则
 */
public class DBRules : TTUIPage
{
    public DBRules()
        : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Duobao/Panel_DBRules";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        UIUtils.AddBtnCallback(gameObject, "Button_Close", GoBack);
    }
}
