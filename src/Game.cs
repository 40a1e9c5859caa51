/*
 * Runs the knife-throwing round. A plate turns through timed segments taken from the level's play
 * config, and the player taps to launch the waiting knife. Each landing spawns the next knife
 * until none remain; the plate-breaking animation then plays and the level advances. Start
 * parameters arrive through startParams and feed InitGame and LevelInit, and play runs only after
 * splashFinished sets mIsPlaying. FixedUpdate drives the clock, knife movement, plate rotation and
 * landing checks each step. A knife collision or a time-out ends the attempt, either offering a
 * revive through GameRelife or ending the run through GameOver.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using PribeZa.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Game : MonoBehaviour
{
    private GameObject mPlate;
    private GameObject mKnifeItemPrefab;
    private GameObject mLogicPanel;
    private GameObject mItemOnPlate;
    private JObject mCurCfg;
    private JObject mLevelDataCfg;
    private JObject mSceneParams;
    /// <summary>
    /// Reused as the payload for the relive, win and fail pages; it is cleared and refilled each
    /// time.
    /// </summary>
    private JObject mLevelOverParams = JObject.Parse("{}");
    private JObject mLipsCfg;
    private JArray mPlayCfg;
    /// <summary>
    /// Current level from 1 to 3; it also indexes the fruit animation arrays in PlayPlateCrashed.
    /// </summary>
    private int mSelectLevel = 3;
    private bool mIsPlaying = false;
    private bool mIsUsedLifeCard = false;
    private bool mIsTestGame = false;
    /// <summary>
    /// Relives used in the run; reset only when level 1 starts.
    /// </summary>
    private int mReliveUseCount = 0;
    private int mSelectIndex = 0;
    /// <summary>
    /// Knives not yet created; CreateKnife decrements it as each knife appears.
    /// </summary>
    private int mCurRemineKife;
    private float mLevelDuration = 40;
    private int mCountDown;
    /// <summary>
    /// Seconds spent in the current plate-motion segment.
    /// </summary>
    private float mIndexDuration;
    /// <summary>
    /// Seconds elapsed in the level, compared against mLevelDuration; a revive winds it back.
    /// </summary>
    private float mPlayedTime;
    /// <summary>
    /// Landing intervals of finished levels, comma-joined within a level and separated by "|"
    /// between levels; sent with the final result.
    /// </summary>
    private string mTapRecord = string.Empty;
    private bool mIsInPlateCrashAnim = false;
    /// <summary>
    /// Intervals between successive landings in the current level, folded into mTapRecord by
    /// LevelFinish.
    /// </summary>
    private List<long> mTmpTapRecord = new List<long>();
    /// <summary>
    /// Knives waiting to launch or in flight, not yet on the plate.
    /// </summary>
    private List<KnifeItem> mFlyingItemScripts = new List<KnifeItem>();
    /// <summary>
    /// Knives that have landed, parented under ItemOnPlate.
    /// </summary>
    private List<KnifeItem> mOnPlateItemScripts = new List<KnifeItem>();
    /// <summary>
    /// Timestamp of the previous landing, or of the start of play.
    /// </summary>
    private double mLastLandingTime;

    private void Awake()
    {
        mLogicPanel = UIUtils.GetChildByName(gameObject, "Panel_logic");
        mItemOnPlate = UIUtils.GetChildByName(gameObject, "ItemOnPlate");

        // Fruit and crash animations start hidden until PlayPlateCrashed or CrashOnKnife shows
        // them.
        UIUtils.GetChildByName(mLogicPanel, "spine_kh").SetActive(false);
        UIUtils.GetChildByName(mLogicPanel, "spine_orange").SetActive(false);
        UIUtils.GetChildByName(mLogicPanel, "spine_mihoutao").SetActive(false);
        UIUtils.GetChildByName(mLogicPanel, "spine_xigua").SetActive(false);

        UIUtils.AddBtnCallback(gameObject, "Button_UI", OnScreenClicked);
    }

    private void OnEnable()
    {
        EventKit.Subscribe<GameObject>("OnTriggerCollision", OnTriggerKnifeCollision);
        EventKit.Subscribe("splashFinished", OnSplashFinished);
        EventKit.Subscribe<Action>("continuePlay", OnContinuePlay);
        EventKit.Subscribe<bool>("useLifeCard", OnUseLifeCard);
        EventKit.Subscribe<JObject>("startParams", OnStartParams);
        // Broadcast only after subscribing, so a startParams reply sent in response can reach
        // OnStartParams.
        EventKit.Broadcast("startGameForMain");
    }

    private void OnDisable()
    {
        EventKit.Unsubscribe<GameObject>("OnTriggerCollision", OnTriggerKnifeCollision);
        EventKit.Unsubscribe("splashFinished", OnSplashFinished);
        EventKit.Unsubscribe<Action>("continuePlay", OnContinuePlay);
        EventKit.Unsubscribe<bool>("useLifeCard", OnUseLifeCard);
        EventKit.Unsubscribe<JObject>("startParams", OnStartParams);
        EventKit.Broadcast("endGameForMain");
    }

    private void OnStartParams(JObject data)
    {
        mSceneParams = data;
        InitGame();
    }

    /// <summary>
    /// Reads lipsCfg, isTest and level from the start parameters; orderId and reliveConfig are read
    /// from the same object later by the result pages.
    /// </summary>
    private void InitGame()
    {
        mKnifeItemPrefab = Resources.Load("Prefabs/Game/knife_item") as GameObject;
        mLipsCfg = (JObject)mSceneParams["lipsCfg"];
        mIsTestGame = (bool)mSceneParams["isTest"];

        mPlate = UIUtils.GetChildByName(gameObject, "plate_item");
        mSelectLevel = (int)mSceneParams["level"];

        LevelInit();
    }

    /// <summary>
    /// Handles play-again from GameFail. A test game restarts at level 1 locally; otherwise a new
    /// game is requested, and on success the response becomes the new scene parameters with the
    /// same lips config and level 1. The callback runs only when the restart goes ahead; on an
    /// error all pop-ups close and the hall opens.
    /// </summary>
    private void OnContinuePlay(Action callback)
    {
        if (mIsTestGame) {
            mSelectLevel = 1;

            if(callback != null)
            {
                callback();
            }
            LevelInit();
            return;
        }

        Global.mNetHelper.DoStartGameReq((int)mLipsCfg["id"], 1, resp => {

            int err_code = (int)resp["errorCode"];
            if(err_code == 0)
            {
                if(callback != null)
                {
                    callback();
                }

                resp.Add("lipsCfg", mSceneParams["lipsCfg"]);
                resp.Add("level", 1);
                resp.Add("select_lips_id", mLipsCfg["id"]);
                resp.Add("isTest", mIsTestGame);

                mSceneParams = resp;
                InitGame();
            }
            else
            {
                Global.mUIMgr.CloseAllPopUI();
                Global.mUIMgr.OpenPopUI("MainHall");
            }
        });
    }

    private void OnSplashFinished()
    {
        // A missing GameGuide pref marks a first run: the guide opens instead of play, and its
        // close button broadcasts splashFinished again, which then takes the else branch because
        // the pref is now set.
        bool isNew = PlayerPrefs.GetInt("GameGuide", -1) == -1;
        if(isNew)
        {
            PlayerPrefs.SetInt("GameGuide", 1);
            PlayerPrefs.Save();

            Global.mUIMgr.OpenPopUI("GameGuide");
        }
        else
        {
            // The first knife's landing interval is measured from here.
            mLastLandingTime = UIUtils.GetTimestamp();
            mIsPlaying = true;
        }
    }

    /// <summary>
    /// Answer from GameRelife: false ends the level as a loss, true revives.
    /// </summary>
    private void OnUseLifeCard(bool isUse)
    {
        if(!isUse)
        {
            LevelFinish(false);
            return;
        }

        // Revives count across the whole run. After the third, OnKnifeCollisionFinished goes
        // straight to GameOver instead of offering a revive.
        mReliveUseCount++;
        if (mReliveUseCount >= 3)
        {
            mIsUsedLifeCard = true;
        }

        // Winds the clock back 25 s, floored at 0: 38 s played becomes 13 s, and 10 s becomes 0.
        mPlayedTime -= 25;
        if(mPlayedTime < 0)
        {
            mPlayedTime = 0;
        }
        // Refunds the knife that crashed, capped at the level's total: with knifeNum 8 and 3 left,
        // it becomes 4.
        mCurRemineKife = Mathf.Min(mCurRemineKife + 1, (int)mLevelDataCfg["knifeNum"]);
        mIsPlaying = true;

        // Clears the crashed knife so a fresh one can be spawned.
        foreach (KnifeItem script in mFlyingItemScripts)
        {
            Destroy(script.gameObject);
        }

        mFlyingItemScripts.Clear();

        CreateKnife();

        // CreateKnife has already decremented, so one is added back to show the waiting knife: the
        // count of 4 becomes 3 internally and shows as 4.
        UIUtils.UpdateText(gameObject, "Text_remain_num", ((mCurRemineKife + 1) + string.Empty));
    }

    /// <summary>
    /// Runs when the crash animation ends or time runs out. The relive payload carries an empty
    /// record because the tap record is only finalised by LevelFinish.
    /// </summary>
    private void OnKnifeCollisionFinished()
    {
        if(mIsTestGame)
        {
            TestOver();
        }
        else
        {
            mLevelOverParams.RemoveAll();
            mLevelOverParams.Add("level", mSelectLevel);
            mLevelOverParams.Add("remineKnifes", mCurRemineKife);
            mLevelOverParams.Add("lipsCfg", mLipsCfg);
            mLevelOverParams.Add("record", string.Empty);
            mLevelOverParams.Add("orderId", mSceneParams["orderId"]);
            mLevelOverParams.Add("reliveConfig", mSceneParams["reliveConfig"]);
            mLevelOverParams.Add("reliveUseCount", mReliveUseCount);
            mLevelOverParams.Add("isUsedLifeCard", mIsUsedLifeCard);
            if (!mIsUsedLifeCard && !mIsTestGame)
            {
                Global.mUIMgr.OpenPopUI("GameRelife", mLevelOverParams);
            }
            else
            {
                GameOver(false);
            }
        }
    }

    /// <summary>
    /// Inside FixedUpdate, Time.deltaTime returns the fixed step, so the clock advances by a
    /// constant amount each call.
    /// </summary>
    void FixedUpdate()
    {
        if (!mIsPlaying)
        {
            return;
        }
        mPlayedTime += Time.deltaTime;
        UpdateProgressInfo();
        // The time-out check comes before movement, so no knife moves or lands on the step the
        // clock runs out.
        if(mPlayedTime > mLevelDuration)
        {
            mIsPlaying = false;
            OnKnifeCollisionFinished();
            return;
        }

        DoMoveFlyingKnife();
        MovePlateByFrame();

        OnLateUpdate();
    }

    private void OnLateUpdate()
    {
        if (!mIsPlaying)
        {
            return;
        }
        // Landing is checked before the win: a landing can empty the flying list, and with no
        // knives left that same step goes to the plate crash.
        Boolean isCollision = CheckCollisionForPlate();
        if (mIsPlaying)
        {
            if (mCurRemineKife <= 0 && mFlyingItemScripts.Count <= 0)
            {
                PlayPlateCrashed();
            }
            else if (isCollision && mCurRemineKife > 0)
            {
                // A new knife appears only after the previous one lands.
                CreateKnife();
            }
        }
    }

    /// <summary>
    /// Plays the level's fruit-breaking animation, whose Complete handler ends the level as a win.
    /// mIsPlaying stays true while it plays, so OnLateUpdate calls this every step, and the flag
    /// makes later calls return.
    /// </summary>
    private void PlayPlateCrashed()
    {
        if(mIsInPlateCrashAnim)
        {
            return;
        }
        mIsInPlateCrashAnim = true;
        // Both arrays are indexed by mSelectLevel from 1 to 3; slot 0 is never used.
        string[] spineObjName = { string.Empty, "spine_orange", "spine_mihoutao", "spine_xigua" };
        string[] spinAnimName = { string.Empty, "orangeDH", "mihoutaoDH", "xiguaDH" };

        string[] crashAnim = { "khDH1", "khDH6", "khDH10", "khDH12" };

        string animObjName = spineObjName[mSelectLevel];
        mPlate.SetActive(false);

        GameObject go = UIUtils.GetChildByName(mLogicPanel, animObjName);
        GameObject kh = UIUtils.GetChildByName(mLogicPanel, "spine_kh");
        go.SetActive(true);
        Spine.Unity.SkeletonGraphic skeletonGraphic = UIUtils.GetUI<Spine.Unity.SkeletonGraphic>(mLogicPanel, animObjName);
        skeletonGraphic.Initialize(true);
        skeletonGraphic.AnimationState.Complete += delegate
        {
            mIsInPlateCrashAnim = false;
            go.SetActive(false);
            kh.SetActive(false);
            LevelFinish(true);
        };
        skeletonGraphic.AnimationState.SetAnimation(0, spinAnimName[mSelectLevel], false);

        kh.SetActive(true);
        Spine.Unity.SkeletonGraphic khSkeletonGraphic = UIUtils.GetUI<Spine.Unity.SkeletonGraphic>(mLogicPanel, "spine_kh");
        khSkeletonGraphic.Initialize(true);
    }

    private void UpdateProgressInfo()
    {
        // The ceiling gives whole seconds left: 40 - 31.5 = 8.5 shows 9. The text updates only
        // when the shown second changes, so the tick sound plays once per second from 8 down to 3.
        int time = Mathf.CeilToInt(mLevelDuration - mPlayedTime);

        if(mCountDown != time)
        {
            mCountDown = time;
        }
        else
        {
            return;
        }

        if(time <= 0)
        {
            time = 0;
        }
        else if(time > 2 && time < 9)
        {
            SoundMgr.Instance.PlaySound("ev_conitinue_timer", false);
        }

        UIUtils.UpdateText(gameObject, "Text_count", time + string.Empty);
    }

    private void MovePlateByFrame()
    {
        if (mPlate == null)
        {
            return;
        }

        float deltaZ = 0.0f;

        float angle = (float)mCurCfg["angle"];
        float duration = (float)mCurCfg["duration"];
        int direction = (int)mCurCfg["direction"];
        int runType = (int)mCurCfg["runtype"];
        
        if(runType == 1)
        {
            // The segment's angle is spread over its duration: with angle 180, duration 2, speed
            // scale 1 and a 0.02 s step, the plate turns 1.8 degrees, with direction setting the
            // sign. Segments of any other runtype hold still but still use up their duration.
            deltaZ = Time.deltaTime / duration * angle * Global.mCfg.mSpeedScale;

            Vector3 euler = mPlate.transform.localEulerAngles;
            mPlate.transform.rotation = Quaternion.Euler(euler.x, euler.y, euler.z - deltaZ * direction);
        }

        mIndexDuration += Time.deltaTime;
        if(mIndexDuration >= duration)
        {
            // After the last segment play wraps round to the first, since revives can stretch a
            // level past the time its segments cover. Leftover time past the duration is dropped.
            mSelectIndex = (mSelectIndex + 1) % mPlayCfg.Count;
            mIndexDuration = 0;

            mCurCfg = (JObject)mPlayCfg[mSelectIndex];
        }
    }

    private void DoMoveFlyingKnife()
    {
        if(mFlyingItemScripts.Count == 0)
        {
            return;
        }

        // Each flying knife checks itself against the plate; CheckCollisionForPlate reads the
        // result in the same step.
        foreach(KnifeItem script in mFlyingItemScripts)
        {
            script.CheckIsCollisionPlate();
        }
    }

    /// <summary>
    /// Receives the knife object passed with the OnTriggerCollision event; any such hit ends the
    /// attempt.
    /// </summary>
    private void OnTriggerKnifeCollision(GameObject knifeObj)
    {
        SoundMgr.Instance.PlaySound("game_lose");

        KnifeItem script = knifeObj.GetComponent<KnifeItem>();
        CrashOnKnife(script);
    }

    /// <summary>
    /// Stops play at once; OnKnifeCollisionFinished runs only after the khDH1 animation completes.
    /// </summary>
    private void CrashOnKnife(KnifeItem script)
    {
        mIsPlaying = false;
        script.DoCollision();

        GameObject kh = UIUtils.GetChildByName(mLogicPanel, "spine_kh");
        kh.SetActive(true);
        Spine.Unity.SkeletonGraphic skeletonGraphic = UIUtils.GetUI<Spine.Unity.SkeletonGraphic>(mLogicPanel, "spine_kh");
        skeletonGraphic.Initialize(true);
        skeletonGraphic.AnimationState.Complete += delegate
        {
            kh.SetActive(false);
            OnKnifeCollisionFinished();
        };

        skeletonGraphic.AnimationState.SetAnimation(0, "khDH1", false);
    }

    /// <summary>
    /// Moves a landed knife onto the plate and logs the time since the previous landing.
    /// </summary>
    private void RemoveFromFlyingArray(KnifeItem script)
    {
        long now = UIUtils.GetTimestamp();
        mTmpTapRecord.Add((long)(now - mLastLandingTime));
        mLastLandingTime = now;
        
        script.MoveToPlate();
        script.transform.SetParent(mItemOnPlate.transform);
        mFlyingItemScripts.Remove(script);
        mOnPlateItemScripts.Add(script);
        
        // Shows the count before the next knife is created.
        UIUtils.UpdateText(gameObject, "Text_remain_num", mCurRemineKife + string.Empty);
    }

    private bool CheckCollisionForPlate()
    {
        if (mFlyingItemScripts.Count == 0)
        {
            return false;
        }

        foreach (KnifeItem script in mFlyingItemScripts)
        {
            Boolean isCollision = script.GetIsCollision();
            if (isCollision)
            {
                // Returns right after Remove, because continuing a foreach over a list changed
                // inside it throws; at most one landing is handled per step.
                RemoveFromFlyingArray(script);
                PlateItemVibrate();
                return true;
            }
        }

        return false;
    }

    private void OnDestroy()
    {

    }

    private void PlateItemVibrate()
    {

    }

    /// <summary>
    /// Loads the level's segments and data, resets the plate, timer and knives, destroys leftover
    /// knives, spawns the first knife and opens the splash page; play begins when splashFinished
    /// arrives.
    /// </summary>
    private void LevelInit()
    {
        mSelectIndex = 0;
        mIndexDuration = 0;

        mPlayCfg = Global.mGameData.GetPlayCfg(mSelectLevel);
        mCurCfg = (JObject)mPlayCfg[mSelectIndex];
        mLevelDataCfg = Global.mGameData.GetLevelData(mSelectLevel);
        mLevelDuration = (int)mLevelDataCfg["totalTime"];

        mPlate.SetActive(true);
        mPlayedTime = 0;
        mPlate.transform.rotation = Quaternion.Euler(0,0,0);

        mCurRemineKife = (int)mLevelDataCfg["knifeNum"];

        mLevelOverParams.RemoveAll();

        for(int i = 0; i < mFlyingItemScripts.Count; ++i)
        {
            KnifeItem script = mFlyingItemScripts[i];
            Destroy(script.gameObject);
        }

        for (int i = 0; i < mOnPlateItemScripts.Count; ++i)
        {
            KnifeItem script = mOnPlateItemScripts[i];
            Destroy(script.gameObject);
        }
        mFlyingItemScripts.Clear();
        mOnPlateItemScripts.Clear();

        // Run-wide state resets only at level 1, so relives and the tap record carry through
        // levels 2 and 3.
        if (mSelectLevel == 1)
        {
            mIsUsedLifeCard = false;
            mReliveUseCount = 0;
            mTapRecord = string.Empty;
            mTmpTapRecord.Clear();
        }

        UpdateLevelInfo();

        UIUtils.UpdateImage(gameObject, "Image_item", (string)mLevelDataCfg["plateImg"]);
        UIUtils.UpdateText(gameObject, "Text_count", mLevelDuration + string.Empty);
        UIUtils.UpdateText(gameObject, "Text_remain_num", mCurRemineKife + string.Empty);

        CreateKnife();

        JObject param = JObject.Parse("{}");
        param.Add("level", mSelectLevel);
        Global.mUIMgr.OpenPopUI("GameSplash", param);
    }

    /// <summary>
    /// Folds the level's landing intervals into mTapRecord. A test game, a loss or a win at level 3
    /// ends the run; any other win moves to the next level.
    /// </summary>
    private void LevelFinish(bool isWin)
    {
        mIsPlaying = false;
        mSelectIndex = 0;

        string recordStr = string.Empty;
        int tmp_count = mTmpTapRecord.Count;
        for (int i = 0; i < tmp_count; ++i)
        {
            recordStr += mTmpTapRecord[i];
            if(i != tmp_count - 1)
            {
                recordStr += ",";
            }
        }
        mTmpTapRecord.Clear();

        // Intervals of 500 and 420 on level 1 give "500,420|"; level 3 adds no trailing separator.
        mTapRecord += recordStr;
        if(mSelectLevel != 3)
        {
            mTapRecord += "|";
        }

        Action finish = delegate
        {
            if (mIsTestGame)
            {
                TestOver();
                return;
            }

            if (isWin)
            {
                if (mSelectLevel >= 3)
                {
                    GameOver(true);
                }
                else
                {
                    mSelectLevel++;
                    LevelInit();
                }
            }
            else
            {
                GameOver(false);
            }
        };
        
        if (isWin)
        {
            finish();
        }
        else
        {
            finish();
        }
    }

    private void TestOver()
    {
        Global.mUIMgr.OpenPopUI("TestOver", mLipsCfg);
    }

    /// <summary>
    /// Fills the result payload with the full tap record. A win reports to the server with result 1
    /// and opens GameWin only on success; a loss opens GameFail, which reports result 0 itself.
    /// </summary>
    private void GameOver(bool isWin)
    {
        mLevelOverParams.RemoveAll();
        mLevelOverParams.Add("level", mSelectLevel);
        mLevelOverParams.Add("remineKnifes", mCurRemineKife);
        mLevelOverParams.Add("lipsCfg", mLipsCfg);
        mLevelOverParams.Add("record", mTapRecord);
        mLevelOverParams.Add("orderId", mSceneParams["orderId"]);
        mLevelOverParams.Add("reliveConfig", mSceneParams["reliveConfig"]);
        mLevelOverParams.Add("reliveUseCount", mReliveUseCount);
        mLevelOverParams.Add("isUsedLifeCard", mIsUsedLifeCard);

        if (isWin)
        {
            Global.mNetHelper.ResEndGame((string)mSceneParams["orderId"], mTapRecord, 1, resp =>
            {
                int errCode = (int)resp["errorCode"];

                if (errCode == 0)
                {
                    Global.mUIMgr.OpenPopUI("GameWin", mLevelOverParams);
                }
                else
                {
                    // A refused result shows its error and returns to the hall.
                    UIUtils.showError(errCode);
                    EventKit.Broadcast("CloseGame");
                }
            });
        }
        else
        {
            Global.mUIMgr.OpenPopUI("GameFail", mLevelOverParams);
        }
    }

    private void UpdateLevelInfo()
    {
        // Only the display_level object matching the current level stays visible.
        for(int i = 1; i <= 3; ++i)
        {
            GameObject levelObj = UIUtils.GetChildByName(gameObject, "display_level" + i);
            levelObj.SetActive(i == mSelectLevel);
        }

    }

    /// <summary>
    /// Spawns the next knife under the logic panel, aimed at the plate, and counts it off
    /// mCurRemineKife.
    /// </summary>
    private void CreateKnife()
    {
        if(mCurRemineKife <= 0)
        {
            return;
        }

        if(mKnifeItemPrefab == null)
        {
            return;
        }

        GameObject child = Instantiate(mKnifeItemPrefab);
        KnifeItem script = child.GetComponent<KnifeItem>();
        script.Init(KnifeItem.eState.eState_Static, mCurRemineKife);
        script.SetTargetInfo(mPlate);

        child.transform.SetParent(mLogicPanel.transform, false);

        mFlyingItemScripts.Add(script);

        // Making the plate the last sibling draws it above the new knife.
        mPlate.transform.SetAsLastSibling();

        mCurRemineKife--;
    }

    private void OnScreenClicked()
    {
        if (!mIsPlaying)
        {
            return;
        }

        // A tap only broadcasts continueFly; the knives' own handlers decide what moves.
        if(mFlyingItemScripts.Count > 0)
        {
            EventKit.Broadcast("continueFly");
        }
    }
}
