/*
 * Settings pop-up with buttons that open the service and introduction pop-ups, a logout button,
 * and one switch that toggles music and sound together. UpdateMusicSwitch draws the switch from
 * SoundMgr's music flag, both in Awake and after each toggle.
 */
using System;
using PribeZa.UI;
using UnityEngine;
using Newtonsoft.Json.Linq;

public class SettingsView : TTUIPage
{

    public SettingsView() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Player/Panel_Setting";
    }

    public override void Awake(GameObject go)
    {
        UIUtils.AddBtnCallback(gameObject, "Button_Close", GoBack);


        UIUtils.AddBtnCallback(gameObject, "Button_Kefu", () =>
        {
            Global.mUIMgr.OpenPopUI("KeFuView");
        });

        UIUtils.AddBtnCallback(gameObject, "Button_Introduce", () =>
        {
            Global.mUIMgr.OpenPopUI("IntroView");
        });

        UIUtils.AddBtnCallback(gameObject, "Button_Exit", () =>
        {
            // Deletes every PlayerPrefs key, then writes sound and music back as enabled. It then
            // closes all UI and stops music, logs out of QQ, empties the player record and resets
            // the minute-card time to -1 before opening the login pop-up.
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt("sound_enabled", 1);
            PlayerPrefs.SetInt("music_enabled", 1);
            PlayerPrefs.Save();
            Global.mUIMgr.CloseAllUI();
            SoundMgr.Instance.StopMusic();
            NativeHelper.GetInstance().LogoutQQ();
            Global.mPlayer.RemoveAll();
            Global.mInstance.mMinuteCardTime = -1;
            Global.mUIMgr.OpenPopUI("LoginView");
        });

        UIUtils.AddBtnCallback(gameObject, "Button_music", () =>
        {
            // Music and sound are each flipped, but the switch reads only the music flag.
            SoundMgr.Instance.ToggleMusic();
            SoundMgr.Instance.ToggleSound();
            UpdateMusicSwitch();
        });

        UpdateMusicSwitch();
    }

    private void UpdateMusicSwitch()
    {
        Boolean isOpen = SoundMgr.Instance.GetMusicEnabled();
        GameObject switchImg = UIUtils.GetChildByName(gameObject, "Image_SwitchImg");
        if (isOpen)
        {
            // The knob sits at x = 20 when on and -20 when off. y and z stay the knob's own.
            switchImg.transform.localPosition = new Vector3(20.0f, switchImg.transform.localPosition.y, switchImg.transform.localPosition.z);
            UIUtils.UpdateImage(gameObject, "Image_Switchbg", "Textures/common/com_switch_open");
        }
        else
        {
            switchImg.transform.localPosition = new Vector3(-20.0f, switchImg.transform.localPosition.y, switchImg.transform.localPosition.z);
            UIUtils.UpdateImage(gameObject, "Image_Switchbg", "Textures/common/com_switch_off");
        }
    }


}
