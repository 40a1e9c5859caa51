/*
 * Shows the failure page: the level reached, any score earned, and the cost or free plays for
 * another try. The end of the game is reported to the server with result 0 once per showing. The
 * report comes from a 0.1 s timer set in OnEnter, or from OnHide if the page hides first. Play
 * again opens the shop when coins fall short; otherwise it asks Game to restart through
 * continuePlay, passing GoBack so the page closes once the restart goes ahead.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using PribeZa.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameFail : TTUIPage
{
    private GameObject mLightImageGO;
    /// <summary>
    /// Payload built by Game.GameOver.
    /// </summary>
    private JObject m_params;
    /// <summary>
    /// Set by SendEndGame so OnHide doesn't report the result a second time.
    /// </summary>
    private bool mIsSendEndGame;
    public GameFail():base(UIType.PopUp, UIMode.DoNothing,UICollider.None)
    {
        uiPath = "Prefabs/Game/Panel_Fail";
    }

    public override void Awake(GameObject go)
    {
        UIUtils.AddBtnCallback(gameObject, "Button_play_again", PlayAgain);
        UIUtils.AddBtnCallback(gameObject, "Button_skip", GoHall);
        UIUtils.AddBtnCallback(gameObject, "Button_share", Invite);

        mLightImageGO = UIUtils.GetChildByName(gameObject, "Image_light");
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void OnHide()
    {
        base.OnHide();
        if(!mIsSendEndGame)
        {
            this.SendEndGame();
        }
        // Clears the pending timer so it can't report again after the page hides.
        TimersManager.ClearTimer(SendEndGame);

        EventKit.Unsubscribe("minuteTimeInfo", OnMinuteTimeInfo);
    }

    public override void OnEnter()
    {
        mIsSendEndGame = false;

        m_params = (JObject)m_data;

        string orderId = (string)m_params["orderId"];
        int level = m_params["level"].Value<int>();

        GameObject levelObject = UIUtils.GetChildByName(gameObject, "Level1");
        GameObject level2Object = UIUtils.GetChildByName(gameObject, "Level2");
        levelObject.SetActive(false);
        level2Object.SetActive(false);

        // A level 1 failure shows Level1; later levels show Level2, with desc1 at level 2 and
        // desc2 at level 3.
        if (level > 1)
        {
            level2Object.SetActive(true);

            UIUtils.GetChildByName(level2Object, "Image_pass_desc1").SetActive(level == 2);
            UIUtils.GetChildByName(level2Object, "Image_pass_desc2").SetActive(level > 2);

            bool isGetScore = false;
            // The score is requested unless the item type is 1 and minute-card time remains.
            if ((int)m_params["lipsCfg"]["itemType"] == 1 && Global.mInstance.mMinuteCardTime <= 0)
            {
                isGetScore = true;
            }
            else if ((int)m_params["lipsCfg"]["itemType"] != 1)
            {
                isGetScore = true;
            }

            if(isGetScore)
            {
                Global.mNetHelper.ResGetScore(level, orderId, resp =>
                {
                    JToken addScore = null;
                    resp.TryGetValue("addScore", out addScore);

                    if (addScore != null)
                    {
                        UIUtils.UpdateText(gameObject, "Text_reward_num", (int)addScore + string.Empty);
                    }
                });
                UIUtils.GetChildByName(gameObject, "go_score").SetActive(true);
            }
            else
            {
                UIUtils.GetChildByName(gameObject, "go_score").SetActive(false);
            }
        }
        else
        {
            UIUtils.GetChildByName(gameObject, "go_score").SetActive(false);

            levelObject.SetActive(true);
        }

        TimersManager.SetTimerOnce(this, 0.1f, SendEndGame);
        UpdateDetail();

        EventKit.Subscribe("minuteTimeInfo", OnMinuteTimeInfo);
    }


    /// <summary>
    /// Reports the loss with result 0 and the run's tap record.
    /// </summary>
    private void SendEndGame()
    {
        mIsSendEndGame = true;
        string orderId = (string)m_params["orderId"];

        Global.mNetHelper.ResEndGame(orderId, (string)m_params["record"], 0, resp =>
        {
            Debug.Log(resp.ToString());
        });
    }

    /// <summary>
    /// Ignored while free plays remain. Otherwise, for item type 1 with minute-card time left, the
    /// remaining time replaces the cost; in all other cases UpdateDetail restores the default.
    /// </summary>
    private void OnMinuteTimeInfo()
    {
        if ((int)Global.mPlayer["free"] > 0)
        {
            return;
        }
        int remainTime = Global.mInstance.mMinuteCardTime;

        if (remainTime > 0 && (int)m_params["lipsCfg"]["itemType"] == 1)
        {
            UIUtils.GetChildByName(gameObject, "Image_goldicon").SetActive(false);
            UIUtils.UpdateText(gameObject, "Text_cost", UIUtils.FormatTwoTime(remainTime));

            UIUtils.GetChildByName(gameObject, "Text_cost").SetActive(true);
        }
        else
        {
            UpdateDetail();
        }
    }

    private void UpdateDetail()
    {
        UIUtils.GetChildByName(gameObject, "Image_goldicon").SetActive(false);
        UIUtils.GetChildByName(gameObject, "Text_cost").SetActive(false);

        Vector3 pos = UIUtils.GetChildByName(gameObject, "Text_cost").transform.localPosition;
        int offset = 62;
        // With free plays left and a cost of at most 500, the free-play count shows at x 0;
        // otherwise the cost text stays hidden at x 62.
        if ((int)Global.mPlayer["free"] > 0 && (int)m_params["lipsCfg"]["cost"] <= 500)
        {
            UIUtils.GetChildByName(gameObject, "Text_cost").SetActive(true);
            UIUtils.GetChildByName(gameObject, "Image_goldicon").SetActive(false);
            UIUtils.UpdateText(gameObject, "Text_cost", string.Format("可免费{0}次", Global.mPlayer["free"]));
            offset = 0;
        }

        UIUtils.GetChildByName(gameObject, "Text_cost").transform.localPosition = new Vector3(offset, pos.y, pos.z);
    }

    private void PlayAgain()
    {
        int price = (int)m_params["lipsCfg"]["cost"];
        if (price > (int)Global.mPlayer["coins"])
        {
            Global.mUIMgr.OpenPopUI("ShopView");
            return;
        }

        // Game runs GoBack only once the restart goes ahead.
        EventKit.Broadcast<Action>("continuePlay", GoBack);
    }

    private void GoHall()
    {
        GoBack();
        EventKit.Broadcast("CloseGame");
    }

    private void Invite()
    {
    }

    private void Update()
    {
        // Spins the light image one degree per frame.
        Vector3 euler = mLightImageGO.transform.localEulerAngles;
        mLightImageGO.transform.rotation = Quaternion.Euler(euler.x, euler.y, euler.z - 1);
    }
}
