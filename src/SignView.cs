/*
 * Pop-up daily sign-in page. On each entry it reads a comma-separated list of coin rewards from
 * "config" and a "signDay" value from the page data, then rebuilds one row per day, coloured by
 * past, current or future. The sign button and, until the player has signed today, the close
 * button both go to SignCallBack. A successful DoSign closes the page, opens RewardView with the
 * added coins and broadcasts "UpdateUserInfo".
 */
using System;
using System.Collections.Generic;
using PribeZa.UI;
using UnityEngine;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;
public class SignView:TTUIPage
{   
    JObject m_params;
    public SignView()
        : base(UIType.PopUp)
    {
        uiPath = "Prefabs/Main/Panel_Sign";
    }
    /// <summary>
    /// Each row created by initSignUI is appended here.
    /// </summary>
    List<GameObject> mSignItems = new List<GameObject>();

    public override void Awake(GameObject go)
    {
        UIUtils.AddBtnCallback(gameObject, "Button_Sign", SignCallBack);
        // Before today's sign-in, pressing close signs in instead of closing; the page closes
        // directly only once "isTodaySign" is true.
        UIUtils.AddBtnCallback(gameObject, "Button_Close", () => {
            if (Global.mPlayer.GetValue("isTodaySign").Value<bool>())
            {
                GoBack();
            }else
            {
                SignCallBack();
            }
        });
    }



    public override void OnEnter()
    {
        base.OnEnter();
        m_params = (JObject)m_data;
        // m_data must be a JObject containing "config" and "signDay".
        initSignUI(m_params["config"].ToString(), (int)m_params["signDay"]);
    }

    void SignCallBack(){
        // A local check that stops a second sign-in before any request is sent.
        if (Global.mPlayer.GetValue("isTodaySign").Value<bool>())
        {
            Global.mToastMgr.CreatToast("今天已经签到过了！");
            return;
        }

        Global.mNetHelper.DoSign(resp =>
        {
            int code = resp.GetValue("errorCode").Value<int>();
            if (code == 0)
            {
                // Closes this page first, then opens the reward pop-up with the "addCoins" value
                // as its coins.
                GoBack();
                JObject jsonData = JObject.Parse("{}");
                jsonData.Add("isSign", true);
                jsonData.Add("coins", resp.GetValue("addCoins"));
                Global.mUIMgr.OpenPopUI("RewardView", jsonData);
                EventKit.Broadcast("UpdateUserInfo");
            }
        });
    }

    void initSignUI(string cfg,int signDay)
    {
        GameObject contentObj = UIUtils.GetChildByName(gameObject, "Panel_detail");
        // Old rows are cleared because this method runs again on every OnEnter.
        UIUtils.RemoveAllChildren(contentObj);
        bool isSignToday = Global.mPlayer.GetValue("isTodaySign").Value<bool>();
        string[] days = new string[]{"第一天", "第二天", "第三天", "第四天", "第五天", "第六天", "第七天" };
        GameObject signItem = Resources.Load("Prefabs/Main/Item_Sign") as GameObject;
        string[] cfgArr = cfg.Split(',');
        Debug.Log("signDay +   " + signDay);
        // index is the row to highlight. Example: with signDay 3 and no sign-in today, rows 0–2
        // are grey, row 3 is highlighted and rows 4+ are blue. After signing today, index becomes
        // 2, so rows 0–2 are grey and rows 3+ are blue.
        int index = signDay;
        if (isSignToday)
        {
            index = signDay - 1;
        }
        // cfg may hold at most seven entries, because days supplies only seven labels.
        for (int i = 0; i < cfgArr.Length; i++)
        {
            GameObject item = GameObject.Instantiate(signItem);
            mSignItems.Add(item);
            item.transform.SetParent(contentObj.transform, false);
            Text gold = UIUtils.GetUI<Text>(item, "Text_gold");
            Text day = UIUtils.GetUI<Text>(item, "Text_day");
            Image img = UIUtils.GetUI<Image>(item, "Image");
            day.text = days[i];
            gold.text = "金币+" + cfgArr[i];
            Color color = new Color(164f / 255f, 166f / 255f, 170f / 255f);
            if (i < index)
            {
                color = new Color(164f / 255f, 166f / 255f, 170f / 255f);
            }
            else if (i == index)
            {
                if (!isSignToday)
                {
                    color = new Color(255f / 255f, 28f / 255f, 146f / 255f);
                }
                else
                {
                    color = new Color(164f / 255f, 166f / 255f, 170f / 255f);
                }
            }
            else if (i > index)
            {
                color = new Color(55f / 255f, 119f / 255f, 236f / 255f);
            }
            img.color = color;
            gold.color = color;
        }

        // Forces the layout to recalculate now, so the new rows are positioned immediately.
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentObj.GetComponent<RectTransform>());

        // Once the player has signed today, the sign button is disabled and given the grey sprite.
        if (isSignToday)
        {
            UIUtils.GetUI<Button>(gameObject, "Button_Sign").interactable = false;
            UIUtils.UpdateBtnSprite(gameObject, "Button_Sign", "Textures/common/com_grey_btn");
        }
        else
        {
            UIUtils.GetUI<Button>(gameObject, "Button_Sign").interactable = true;
            UIUtils.UpdateBtnSprite(gameObject, "Button_Sign", "Textures/common/select_color");
        }
    }
}
