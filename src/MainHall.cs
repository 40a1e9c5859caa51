/*
 * Fixed bottom-navigation page with four tabs. Each tab index ties together a button, a texture
 * entry in mBtnTextures and a page name in mViewList. Selecting a tab opens that page once through
 * Global.mUIMgr, caches it, and broadcasts "SwitchMainView" so only the matching page stays
 * active. OnEnter also starts a tip chain: each "NextTips" broadcast runs the next entry in
 * mTipsList. A tip either opens a popup, which may broadcast "NextTips" when closed (as MainGuide
 * and RewardView do), or broadcasts "NextTips" itself to skip ahead. The start and end game events
 * hide and show this page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using PribeZa.UI;

public class MainHall : TTUIPage {
    /// <summary>
    /// Position of the next tip to run; OnEnter resets it to 0.
    /// </summary>
    private int mTipsIndex = 0;

    private List<Button> mButtonList = new List<Button>();
    private List<string> mViewList = new List<string>();
    /// <summary>
    /// -1 means no tab is selected. OnBtnClicked ignores the index that is already selected, so
    /// resetting to -1 forces the next click through.
    /// </summary>
    private int mSelectIndex = -1;

    private List<Hashtable> mBtnTextures = new List<Hashtable>();
    /// <summary>
    /// Pages opened so far, keyed by page name, so each page is opened at most once until InitUI
    /// clears this.
    /// </summary>
    private Dictionary<string, TTUIPage> mPageDic = new Dictionary<string, TTUIPage>();

    private List<Action> mTipsList = new List<Action>();

    public MainHall() : base (UIType.Fixed,UIMode.DoNothing,UICollider.None){
        uiPath = "Prefabs/Main/Panel_MainHall";
    }

    public override void Awake(GameObject go){
        InitUI ();

        mButtonList.Add (UIUtils.GetUI<Button> (gameObject, "Button_game"));
        mButtonList.Add (UIUtils.GetUI<Button> (gameObject, "Button_shop"));
        mButtonList.Add (UIUtils.GetUI<Button> (gameObject, "Button_player"));
        mButtonList.Add (UIUtils.GetUI<Button> (gameObject, "Button_happygame"));

        // Each button passes its own index as the callback argument, which the lambda casts back
        // to int. That index must line up with the order of mButtonList, mBtnTextures and
        // mViewList.
        UIUtils.AddBtnCallback (gameObject, "Button_game", (object obj) => {OnBtnClicked((int)obj);},0);
        UIUtils.AddBtnCallback (gameObject, "Button_shop", (object obj) => {OnBtnClicked((int)obj);},1);
        UIUtils.AddBtnCallback (gameObject, "Button_player", (object obj) => {OnBtnClicked((int)obj);},2);
        UIUtils.AddBtnCallback (gameObject, "Button_happygame", (object obj) => {OnBtnClicked((int)obj);},3);

        // Only errorCode 0 opens "Duobao", with an empty array when the response has no
        // "curPeriodList". Any other code does nothing here.
        UIUtils.AddBtnCallback(gameObject, "Button_duobao", (object obj)=> {
            Global.mNetHelper.DoCommonRes("lotteryCurPeriodList", JObject.Parse("{}"), (JObject resp)=>{
                int errorcode = (int)resp["errorCode"];
                if (errorcode ==0 )
                {
                    JArray data=(JArray)resp["curPeriodList"];
                    if (data ==null)
                    {
                        data = JArray.Parse("[]");
                    }
                    Global.mUIMgr.OpenPopUI("Duobao", data);
                }
            });
        }, 0);

        // "bName" is the button's child name, "uImg" the unselected sprite and "sImg" the selected
        // sprite; OnBtnClicked reads these keys.
        Hashtable gameTextures = new Hashtable ();
        gameTextures.Add ("bName", "Button_game");
        gameTextures.Add ("uImg", "Textures/main/main_nav_lips");
        gameTextures.Add ("sImg", "Textures/main/main_nav_lips_selected");

        Hashtable shopTextures = new Hashtable ();
        shopTextures.Add ("bName", "Button_shop");
        shopTextures.Add ("uImg", "Textures/main/main_nav_shop");
        shopTextures.Add ("sImg", "Textures/main/main_nav_shop_selected");

        Hashtable playerTextures = new Hashtable ();
        playerTextures.Add ("bName", "Button_player");
        playerTextures.Add ("uImg", "Textures/main/main_nav_my");
        playerTextures.Add ("sImg", "Textures/main/main_nav_my_selected");

        Hashtable happyGame = new Hashtable();
        happyGame.Add("bName", "Button_happygame");
        happyGame.Add("uImg", "Textures/main/main_nav_happy");
        happyGame.Add("sImg", "Textures/main/main_nav_happygame_selected");

        mBtnTextures.Add (gameTextures);
        mBtnTextures.Add (shopTextures);
        mBtnTextures.Add (playerTextures);
        mBtnTextures.Add(happyGame);

        mViewList.Add ("HallView");
        mViewList.Add ("ExchangeView");
        mViewList.Add ("PlayerInfo");
        mViewList.Add("hall_happyGame");

        // Tips run in this order: main guide, share tips, week card.
        mTipsList.Add (ShowMainGuide);
        mTipsList.Add (ShowShareTips);
        mTipsList.Add (ShowWeekCard);

        EventKit.Subscribe("NextTips",OnNextTips);
        EventKit.Subscribe("startGameForMain",OnStartPlayGame);
        EventKit.Subscribe("endGameForMain",OnEndPlayGame);
        EventKit.Subscribe<int>("changeTabByIndex", ChangeTabByIndex);
    }

    void InitUI()
    {
        mButtonList.Clear();
        mViewList.Clear();
        mSelectIndex = -1;
        mPageDic.Clear();
    }

    public override void OnDestroy()
    {
        EventKit.Unsubscribe("NextTips",OnNextTips);
        EventKit.Unsubscribe("startGameForMain",OnStartPlayGame);
        EventKit.Unsubscribe("endGameForMain",OnEndPlayGame);
        EventKit.Unsubscribe<int>("changeTabByIndex", ChangeTabByIndex);
    }

    public override void OnEnter()
    {
        mTipsIndex = 0;

        // Tab 0 is shown first. If m_data has a "ShowhappGame" key, with any value, tab 3 is
        // shown; otherwise m_data is forwarded as a game item, which HallView opens as
        // "StartGameView". m_data must be a JObject for either branch.
        OnBtnClicked (0);

        SoundMgr.Instance.PlayBgMusic("main_bgm", true);

        if(m_data != null)
        {
            JToken jtoken;
            if(((JObject)m_data).TryGetValue("ShowhappGame",out jtoken))
            {
                OnBtnClicked (3);
            }
            else
            {
                EventKit.Broadcast("onGameItemEvent",(JObject)m_data);
            }
        }
            

        // Starts the tip chain at index 0.
        EventKit.Broadcast("NextTips");
    }

    void ShowSanxiaoTips()
    {
        // The key's presence marks the popup as already shown; its value is never read.
        bool isShowed = Global.mPlayer["ShowSanxiaoTips"] != null;
        if(!isShowed)
        {
            Global.mPlayer["ShowSanxiaoTips"] = true;
            Global.mUIMgr.OpenPopUI("TohappyGamePop");
        }
        else
        {
            EventKit.Broadcast("NextTips");
        }
    }

    private void OnStartPlayGame()
    {
        // Passing -1 leaves every button with its unselected texture, then falls back to tab 0 for
        // the page switch, so mSelectIndex ends at 0.
        OnBtnClicked(-1);
        gameObject.SetActive(false);
    }

    private void OnEndPlayGame()
    {
        // After OnStartPlayGame, mSelectIndex is 0; resetting it to -1 keeps OnBtnClicked(0) from
        // returning early.
        mSelectIndex = -1;
        OnBtnClicked(0);
        gameObject.SetActive(true);
    }

    void OnNextTips(){
        // The index is read before the increment. With 3 tips, calls at indices 0, 1 and 2 run
        // them, and later broadcasts do nothing until OnEnter resets the index.
        int index = mTipsIndex;
        mTipsIndex += 1; 
        if(mTipsList.Count - 1 >= index){
            mTipsList [index].Invoke ();
        }
    }

    void ShowMainGuide()
    {
        // GetInt returns -1 when the key is absent. Writing 1 means the guide opens only once for
        // this PlayerPrefs store.
        bool isFirstTime = PlayerPrefs.GetInt ("MainGuide", -1) == -1;
        if (isFirstTime) {
            PlayerPrefs.SetInt ("MainGuide", 1);
            Global.mUIMgr.OpenPopUI ("MainGuide");
        } else {
            EventKit.Broadcast ("NextTips");
        }
    }
 
    void ShowWeekCard(){
        // Opens the week card popup only when both keys exist and "isCardGetReward" is 0;
        // otherwise the chain moves on.
        if(Global.mPlayer ["cardExpiredTime"] != null &&
		   Global.mPlayer ["isCardGetReward"] != null &&
           (int)Global.mPlayer ["isCardGetReward"] == 0){
            Global.mUIMgr.OpenPopUI ("WeekCardGold");
        } else {
            EventKit.Broadcast ("NextTips");
        }
    }

    void ShowShareTips(){
        // The presence of "showTips" marks the share tips as already shown.
        if (Global.mPlayer ["showTips"] == null) {
            Global.mPlayer ["showTips"] = true;
            Global.mUIMgr.OpenPopUI("ShareTips");
        } else {
            EventKit.Broadcast ("NextTips");
        }
    }

    void RequestSign(){
        // Requests sign data when "isTodaySign" is false; otherwise moves to the next tip.
        if (!Global.mPlayer.GetValue ("isTodaySign").Value<bool>()) {
            Global.mNetHelper.RequestSignData ();
        } else {
            EventKit.Broadcast ("NextTips");
        }
    }

    void OnBtnClicked(int Index)
    {
        if (mSelectIndex == Index)
        {
            return;
        }

        mSelectIndex = Index;

        for (int i = 0; i < mButtonList.Count; i++)
        {
            if (i == mSelectIndex)
            {
                UIUtils.UpdateBtnSprite (gameObject, (string)mBtnTextures [i] ["bName"], (string)mBtnTextures [i] ["sImg"]);
            }
            else
            {
                UIUtils.UpdateBtnSprite (gameObject, (string)mBtnTextures [i] ["bName"], (string)mBtnTextures [i] ["uImg"]);
            }
        }

        // By this point the highlight loop has already left every button unselected; -1 is then
        // mapped to tab 0 so a page is still chosen.
        if (mSelectIndex == -1) {
            mSelectIndex = 0;
        }
        string pageName = mViewList[mSelectIndex];
        if(!mPageDic.ContainsKey (pageName)){
            // Only the first selection opens the page; later selections just broadcast
            // "SwitchMainView".
            mPageDic [pageName] = Global.mUIMgr.OpenPopUI (pageName);
        }
        EventKit.Broadcast ("SwitchMainView", mViewList[mSelectIndex]);
        UIUtils.GetChildByName(gameObject, "Sp_duobao").SetActive(false);
    }

    void ChangeTabByIndex(int index)
    {
        OnBtnClicked(index);
    }

}
