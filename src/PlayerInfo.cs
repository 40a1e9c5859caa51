/*
 * Runs the main player-profile panel. Awake wires the detail buttons to open named pop-ups and
 * subscribes to three events. OnEnter and the updatePlayerInfo event refill the profile fields
 * from Global.mPlayer, while UpdateUserInfo refreshes only the coin and free-play texts. The panel
 * shows itself only when SwitchMainView carries its own page name. OnDestroy removes the same
 * three subscriptions, so the lists in Awake and OnDestroy must stay matched.
 */
using System;
using PribeZa.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class PlayerInfo : TTUIPage
{
    public PlayerInfo() : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Player/Panel_PlayerInfo";
    }

    public override void Awake(GameObject go)
    {
        // This button is looked up under the root go; the buttons below are looked up under
        // Content_Detail.
        UIUtils.AddBtnCallback(go, "Button_ondetail", () =>
        {
            Global.mUIMgr.OpenPopUI("PlayerSettingView");
        });



        GameObject content = UIUtils.GetChildByName(gameObject, "Content_Detail");
        // Passes the network helper's method directly, so the sign request uses no page state.
        UIUtils.AddBtnCallback(content, "Button_sign", Global.mNetHelper.RequestSignData);
        UIUtils.AddBtnCallback(content, "Button_setting", () =>
        {
            Global.mUIMgr.OpenPopUI("SettingsView");
        });
        UIUtils.AddBtnCallback(content, "Button_yue", () =>
        {
            Global.mUIMgr.OpenPopUI("ShopView");
        });
        UIUtils.AddBtnCallback(content, "Button_reward", () =>
        {
            Global.mUIMgr.OpenPopUI("LipsticksView");
        });
        UIUtils.AddBtnCallback(content, "Button_address", () =>
        {
            Global.mUIMgr.OpenPopUI("AddressView");
        });

        // OnDestroy unsubscribes these same method groups with the same type arguments, so a
        // change here must be mirrored there.
        EventKit.Subscribe("UpdateUserInfo", FreshData);

        EventKit.Subscribe<JObject>("updatePlayerInfo", UpdateInfo);
        EventKit.Subscribe<String>("SwitchMainView", OnSwitchMainView);

        // These items are switched on by code, overriding whatever active state the prefab gives
        // them.
        UIUtils.GetChildByName(gameObject, "Item_code").SetActive(true);
        UIUtils.GetChildByName(gameObject, "Item_Free").SetActive(true);

        UIUtils.AddBtnCallback(content, "Button_code", () =>
        {
            Global.mUIMgr.OpenPopUI("ChargeCode");
        });
        UIUtils.AddBtnCallback(content, "Button_free", () =>
        {
            Global.mUIMgr.OpenPopUI("ShareFree");
        });

        UIUtils.AddBtnCallback(content, "Button_inviter", () =>
        {
            Global.mUIMgr.OpenPopUI("Inviter");
        });

        UIUtils.GetChildByName(gameObject, "Item_inviter").SetActive(true);

        UIUtils.AddBtnCallback(content, "Button_agent", () =>
        {
            Global.mUIMgr.OpenPopUI("Agent");
        });
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        EventKit.Unsubscribe("UpdateUserInfo", FreshData);
        EventKit.Unsubscribe<JObject>("updatePlayerInfo", UpdateInfo);
        EventKit.Unsubscribe<String>("SwitchMainView", OnSwitchMainView);
    }

    public override void OnEnter()
    {
        base.OnEnter();

        UpdateInfo();
    }

    /// <summary>
    /// Any other view name hides this panel. When shown, the panel moves to sibling index 1 and
    /// refreshes only coins and free plays, not the full profile.
    /// </summary>
    private void OnSwitchMainView(String uiname)
    {
        bool active = uiname == name;
        gameObject.SetActive(active);
        if (active)
        {
            gameObject.transform.SetSiblingIndex(1);
            FreshData();
        }
    }

    private void FreshData()
    {
        UIUtils.UpdateText(gameObject, "Text_gold", (string)Global.mPlayer["coins"]);
        UIUtils.UpdateText(gameObject, "Text_name_free", "免费游戏次数：" + (string)(Global.mPlayer["free"]));
    }

    /// <summary>
    /// The optional JObject only matches the updatePlayerInfo event signature; data is never read,
    /// and every value comes from Global.mPlayer.
    /// </summary>
    private void UpdateInfo(JObject data = null)
    {
        // Returns early when the page has no GameObject, so an event that arrives with no panel
        // changes nothing.
        if (gameObject == null)
        {
            return;
        }

        // A missing or empty phone asks the server for the phone-binding reward and shows its
        // amount on the badge. Once a phone is set, the badge is hidden.
        if (String.IsNullOrEmpty(UIUtils.TryGetValue<string>(Global.mPlayer, "phone")))
        {
            Global.mNetHelper.ReqPhoneRewardCoin((JObject resp) =>
            {
                UIUtils.GetChildByName(gameObject, "Image_givegold").SetActive(true);
                UIUtils.UpdateText(gameObject, "Text_givegold", (string)resp["setPhoneRewardCoin"]);
            });

        }
        else
        {
            UIUtils.GetChildByName(gameObject, "Image_givegold").SetActive(false);
        }

        // sex 1 selects the male label and texture; any other value, including 0, selects the
        // female ones.
        Boolean isMale = (Int32)Global.mPlayer["sex"] == 1;
        String sexStr = isMale ? "男" : "女";
        String userId = (String)Global.mPlayer["userId"];
        String sexBgStr = "Textures/common/" + (isMale ? "person_male" : "person_female");

        UIUtils.UpdateText(gameObject, "Text_name", (String)Global.mPlayer["nike"]);
        UIUtils.UpdateText(gameObject, "Text_id", userId);
        UIUtils.UpdateText(gameObject, "Text_sex", sexStr);
        UIUtils.UpdateImage(gameObject, "Image_sex", sexBgStr);

        // The head image loads only while the panel is active in the hierarchy; otherwise the
        // previous picture stays until a later visible call.
        if (gameObject.activeInHierarchy)
        {
            var headImage = UIUtils.GetUI<UnityEngine.UI.Image>(gameObject, "Image_Head");
            Global.mAsyncImgLoader.SetAsyncImage((string)Global.mPlayer["headImage"], headImage);
        }
        FreshData();
    }
}
