/*
 * Popup for choosing the player's sex on a player-info JObject passed in as m_data. OnEnter keeps
 * that object and applies its current sex, so opening the page broadcasts once. Each button calls
 * SelectSex with 1 or 2. SelectSex writes the value into the same object, toggles the check images
 * and broadcasts "updatePlayerInfo" with the object.
 */
using Newtonsoft.Json.Linq;
using PribeZa.UI;
using UnityEngine;

public class PlayerGenderView : TTUIPage
{
    private JObject mPlayerInfo;

    public PlayerGenderView() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Player/Panel_PlayerGender";
    }

    public override void Awake(GameObject go)
    {
        UIUtils.AddBtnCallback(gameObject, "Button_Close", GoBack);

        UIUtils.AddBtnCallback(gameObject, "Button_male", SelectSex, 1);
        UIUtils.AddBtnCallback(gameObject, "Button_female", SelectSex, 2);
    }

    public override void OnEnter()
    {
        base.OnEnter();

        mPlayerInfo = (JObject)m_data;
        SelectSex((int)mPlayerInfo["sex"]);
    }

    private void SelectSex(object sexObj)
    {
        var sex = (int)sexObj;
        // The shared object passed in is changed in place, so the caller sees the new value even
        // before the broadcast.
        mPlayerInfo["sex"] = sex;

        UIUtils.GetChildByName(gameObject, "Image_check_male").SetActive(sex == 1);
        // Any value other than 1, for example 0, shows the female check.
        UIUtils.GetChildByName(gameObject, "Image_check_female").SetActive(!(sex == 1));

        EventKit.Broadcast("updatePlayerInfo", mPlayerInfo);

    }
}
