/*
 * Global.Init deserializes AppConfig.json and builds the shared singletons once, with a Global
 * object that survives scene loads. Update restarts a per-second countdown from the player's
 * minuteCardTime whenever that token changes, and broadcasts minuteTimeInfo on each tick. Native
 * messages arrive on OnLoginResult and OnPayResult, which parse the JSON and rebroadcast it as
 * EventKit events.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PribeZa.UI;

/// <summary>
/// Settings read from Resources/AppConfig.json.
/// </summary>
public class AppConfig
{
    public bool G_debug;
    public string BaseUrl;
    public string OrderUrl;
    public string WbsocketUrl;
    public string ResUrl;
    public string RecordUrl;
    /// <summary>
    /// Stays 1 when the JSON has no mSpeedScale key, since deserialization only sets fields it
    /// finds.
    /// </summary>
    public float mSpeedScale = 1;
}

/// <summary>
/// Holds the game's shared objects, lives on the "Global" object across scenes, runs the time card
/// countdown and receives the native plugin messages.
/// </summary>
public class Global : MonoBehaviour
{
    public static AppConfig mCfg;
    public static Player mPlayer;
    public static UIMgr mUIMgr;
    public static HttpUtil mHttpUtil;
    public static NetHelper mNetHelper;
    public static GameData mGameData;
    public static ToastMgr mToastMgr;
    public static AsyncImgLoader mAsyncImgLoader;
    public static Global mInstance;

    public int mMinuteCardTime = -1;
    private JToken mCardTimeToken;
    private float mSecond;

    public static void Init()
    {
        // A second call returns at once, so the singletons and the Global object are built only
        // once.
        if (mInstance != null)
        {
            return;
        }
        mCfg = JsonConvert.DeserializeObject<AppConfig>(((TextAsset)Resources.Load("AppConfig")).text);
        mPlayer = new Player();
        mHttpUtil = HttpUtil.Instance;
        mNetHelper = NetHelper.GetInstance();
        mGameData = new GameData();
        mGameData.LoadAllCfg();
        mToastMgr = new ToastMgr();
        mAsyncImgLoader = AsyncImgLoader.Instance;
        GameObject go = new GameObject("Global");
        DontDestroyOnLoad(go);
        mInstance = go.AddComponent<Global>();
        mUIMgr = UIMgr.Instance();
    }

    void Update()
    {
        // Every new minuteCardTime from the server (getInfo, useMinuteCard) restarts the countdown.
        JToken token = mPlayer["minuteCardTime"];
        if (token != null && token != mCardTimeToken)
        {
            mMinuteCardTime = (int)token;
            mSecond = 0;
        }
        mCardTimeToken = token;

        if (mMinuteCardTime > 0)
        {
            mSecond += Time.deltaTime;
            // With mMinuteCardTime 5 and a 2.3 s frame, this runs twice: the count drops to 3,
            // mSecond keeps 0.3 and minuteTimeInfo is broadcast twice. It stops at zero.
            while (mSecond >= 1 && mMinuteCardTime > 0)
            {
                mSecond -= 1;
                mMinuteCardTime--;
                EventKit.Broadcast("minuteTimeInfo");
            }
        }
    }

    public void OnLoginResult(string msg)
    {
        mPlayer.UpdateData(JObject.Parse(msg));
        EventKit.Broadcast("loginResult");
    }

    public void OnPayResult(string msg)
    {
        JObject data = JObject.Parse(msg);
        // Any result other than exactly "success", including a missing one, goes out as
        // aliPayFailed. Both events carry the parsed object.
        EventKit.Broadcast((string)data["result"] == "success" ? "aliPayEvt" : "aliPayFailed", data);
    }
}
