/*
 * Offers a revive after a crash or time-out, showing relives left and their cost, and answers Game
 * through the useLifeCard event.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using PribeZa.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameRelife : TTUIPage
{
    JObject m_params;
    public GameRelife():base(UIType.PopUp, UIMode.DoNothing,UICollider.None)
    {
        uiPath = "Prefabs/Game/Panel_Relive";
    }

    public override void Awake(GameObject go)
    {
        UIUtils.AddBtnCallback(gameObject, "Button_Ok", Relive);
        UIUtils.AddBtnCallback(gameObject, "Button_Quit", QuitUse);    
    }

    public override void OnEnter()
    {
        m_params = (JObject)m_data;
        int remineKnifes = (int)m_params["remineKnifes"];
        // A run allows three relives.
        int reliveLeftCount = 3 - (int)m_params["reliveUseCount"];

        if(remineKnifes == 0)
        {
            // A crash with no knives left still shows one, matching the knife Game refunds on
            // revive.
            remineKnifes = 1;
        }
        UIUtils.UpdateText(gameObject, "Text_relive_times", reliveLeftCount +string.Empty);
        UIUtils.UpdateText(gameObject, "Text_relive_lips_times", remineKnifes + string.Empty);

        string reliveConfig = (string)m_params["reliveConfig"];
        string[] reliveConfigArr = reliveConfig.Split(',');
        // reliveConfig holds comma-separated percentages indexed by relives used: with
        // "50,100,150", one relive used and a cost of 200, the price is 100% of 200 = 200.
        float fixedCost = int.Parse(reliveConfigArr[(int)m_params["reliveUseCount"]]) / 100f * (int)m_params["lipsCfg"]["cost"];
        UIUtils.UpdateText(gameObject, "Text_cost", Mathf.Floor(fixedCost) +string.Empty);
    }

    private void Relive()
    {
        // Game sets isUsedLifeCard after the third revive.
        if((bool)m_params["isUsedLifeCard"])
        {
            Global.mToastMgr.CreatToast("一局最多使用三次复活");
            return;
        }

        string orderId = (string)m_params["orderId"];
        // The revive is applied only after the server accepts it; errorCode 404 opens the shop
        // instead.
        Global.mNetHelper.ResRelive(orderId, resp =>
        {
            int errCode = (int)resp["errorCode"];
            if (errCode == 0)
            {
                EventKit.Broadcast("useLifeCard", true);
                EventKit.Broadcast("UpdateUserInfo");
                GoBack();
            }
            else if(errCode == 404)
            {
                Global.mUIMgr.OpenPopUI("ShopView");
            }
        });
    }

    private void QuitUse()
    {
        // Declining ends the level as a loss.
        EventKit.Broadcast("useLifeCard", false);
        GoBack();
    }

    private void Invite()
    {
    }
}
