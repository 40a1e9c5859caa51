/*
 * Wraps each game-server and order-server request in one method that builds a URL and a JSON body,
 * hands them to Global.mHttpUtil with a response handler, and returns at once, so results arrive
 * later through callbacks. Game-server URLs carry the player's unionId, seed and app version info
 * as query parameters through GetUrl or GetUidSuffix, while order-server calls use OrderUrl and
 * Post_Backend. Several handlers merge responses into Global.mPlayer and broadcast
 * "UpdateUserInfo" so views refresh. The happy-game methods store session settings that later
 * score, time-prop and end requests refer to by playingId.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

public class NetHelper {

	private static NetHelper mInstance;

	public NetHelper()
	{
	}

	/// <summary>
	/// Returns the shared instance, creating it on the first call; the class holds no other fields,
	/// so nothing else needs setting up.
	/// </summary>
	public static NetHelper GetInstance()
	{
		if( mInstance == null )
		{
			mInstance = new NetHelper();
		}
		return mInstance;
	}

	/// <summary>
	/// Has no leading "?" so callers append it after their own "?"; values are read at call time,
	/// so a changed seed shows up in the next request.
	/// </summary>
	private string GetUidSuffix()
	{
		string suffix = "unionId=" + Global.mPlayer.GetValue("unionId") + "&seed=" + Global.mPlayer.GetValue("seed") 
			+ "&versionInfo=" + NativeHelper.GetInstance().GetAppVersionInfo();
		return suffix;
	}
	
	/// <summary>
	/// The api name fills the {0} path segment, e.g. api "getInfo" gives BaseUrl +
	/// "/getInfo?unionId=…&amp;seed=…&amp;versionInfo=…".
	/// </summary>
	private string GetUrl(string api)
	{
		string uri = Global.mCfg.BaseUrl + "/{0}?unionId=" + Global.mPlayer.GetValue("unionId") + "&seed=" + Global.mPlayer.GetValue("seed") 
			+ "&versionInfo=" + NativeHelper.GetInstance().GetAppVersionInfo();
		return string.Format(uri, api);
    }

    public void GetUserInfo(JObject data = null)
    {
        string uri = GetUrl("getInfo");
        // The handler acts only when the transport result ret is 0 and the body's errorCode is 0;
        // otherwise the reply is dropped without notice.
        Global.mHttpUtil.Post(uri, "{}", (int ret, JObject resp) =>
        {
            if (ret == 0)
            {
                JToken value;
                resp.TryGetValue("errorCode", out value);
                var errorCode = (int)value;
                if (errorCode == 0)
                {
                    Global.mPlayer.UpdateData(resp);
                    EventKit.Broadcast("UpdateUserInfo");
                }
            }
        });
    }

    /// <summary>
    /// On errorCode 0 the whole response is passed to the "SignView" pop-up as its data.
    /// </summary>
    public void RequestSignData()
	{
		string uri = GetUrl ("getSignInfo");
		var data = JObject.Parse("{}");
		data.Add ("a", 1);
		Global.mHttpUtil.Post(uri, data.ToString(), (int ret, JObject resp) => {
			var errorCode = (int)resp["errorCode"];
			if (errorCode == 0)
            {
				Global.mUIMgr.OpenPopUI ("SignView",resp);
			}
		});
	}
    
    /// <summary>
    /// The URL is built by hand but matches what GetUrl("sign") would give. The callback receives
    /// every reply whatever its errorCode, after player data is merged on success, so it sees the
    /// updated player.
    /// </summary>
    public void DoSign(Action<JObject> callback = null)
	{
		string uri = Global.mCfg.BaseUrl + "/sign?" + GetUidSuffix ();
		var reqData = new JObject ();
		Global.mHttpUtil.Post(uri, reqData.ToString(),(int ret, JObject resp)=>{
			if((int)resp["errorCode"] == 0){
				Global.mPlayer.UpdateData(resp);
			}
			if(callback != null){
				callback(resp);
			}
		});
	}
	public void DoStartGameReq(int itemId, int gameType, Action<JObject> callback)
	{
		string uri = Global.mCfg.BaseUrl + "/startGame?" + GetUidSuffix ();

        // Type 4 needs a nonzero easyPlayCount; when it is missing or 0 a toast asks the player to
        // invite friends, and the method returns without a request and without calling the
        // callback.
        if (gameType == 4)
        {
            if (Global.mPlayer["easyPlayCount"] == null || (int)Global.mPlayer["easyPlayCount"] == 0)
            {
                Global.mToastMgr.CreatToast("快去邀请好友获得闯关机会吧！");
                return;
            }
        }

        var data = JObject.Parse("{}");
		data.Add ("index", itemId);
		data.Add ("type", gameType);
		// On success the player data is merged and "UpdateUserInfo" broadcast before the callback
		// runs.
		Global.mHttpUtil.Post (uri, data.ToString (), (int ret, JObject resp) => {
			if((int)resp["errorCode"] == 0){
				Global.mPlayer.UpdateData(resp);
				EventKit.Broadcast("UpdateUserInfo");
			}
			if(callback != null){
				callback(resp);
			}
		});
	}

	/// <summary>
	/// isWin is sent as an int flag; player data is merged on success but no update event is
	/// broadcast here.
	/// </summary>
	public void ResEndGame(string orderId, string record, int isWin, Action<JObject> callback)
	{
		string uri = Global.mCfg.BaseUrl + "/endGame?" + GetUidSuffix ();
		var data = JObject.Parse("{}");
		data.Add ("orderId", orderId);
		data.Add ("record", record);
		data.Add ("isWin", isWin);
		Global.mHttpUtil.Post (uri, data.ToString (), (int ret, JObject resp) => {
			if((int)resp["errorCode"] == 0){
				Global.mPlayer.UpdateData(resp);
			}
			if(callback != null){
				callback(resp);
			}
		});
	}

    public void ResGetScore(int level, string orderId, Action<JObject> callback)
    {
        string uri = GetUrl("failNotice");
        var data = JObject.Parse("{}");
        data.Add("orderId", orderId);
        data.Add("level", level);
        Global.mHttpUtil.Post(uri, data.ToString(), (int ret, JObject resp) => {
            if ((int)resp["errorCode"] == 0)
            {
                Global.mPlayer.UpdateData(resp);
            }
            // The GetUserInfo refresh runs only when a callback was given, and after it.
            if (callback != null)
            {
                callback(resp);
                GetUserInfo();
            }
        });
    }

    public void ResRelive(string orderId, Action<JObject> callback)
    {
        string uri = GetUrl("useCard");
        var data = JObject.Parse("{}");
        data.Add("orderId", orderId);
        Global.mHttpUtil.Post(uri, data.ToString(), (int ret, JObject resp) => {
            if ((int)resp["errorCode"] == 0)
            {
                Global.mPlayer.UpdateData(resp);
            }
            if (callback != null)
            {
                callback(resp);
            }
        });
    }

	/// <summary>
	/// The payment fields are serialized to a string and nested as the value of "PayInfo", so the
	/// server receives JSON inside a string. goods_id is added only when non-null. The callback
	/// runs only when ret is 0 and gets the raw reply with no errorCode check.
	/// </summary>
	public void ReqPayOrder(string serialNum, Action<JObject> callback, String goods_id = null)
	{
        string uri = Global.mCfg.OrderUrl + "/khpay/unifiedorder/index";
		var jreq = JObject.Parse("{}");
		jreq.Add("type", "alipay");
		jreq.Add("serialNum", serialNum);
		jreq.Add("uid", Global.mPlayer ["userId"]);
		jreq.Add("openId", Global.mPlayer ["unionId"]);
		jreq.Add("platform", UIHelper.GetPlatformStr());
		jreq.Add("enterType", string.Empty);
		jreq.Add("channel", UIHelper.GetPlatformStr());
		jreq.Add("sign", string.Empty);
		if (goods_id != null)
		{
			jreq.Add ("goods_id", goods_id);
		}
			
		var data = JObject.Parse("{}");
		data.Add("PayInfo", jreq.ToString());
		Global.mHttpUtil.Post_Backend(uri, data, (int ret, JObject resp) => {
			if(ret == 0){
				if(callback != null) {
					callback(resp);
				}
			}
		});
	}

    /// <summary>
    /// Builds the same request as ReqPayOrder except for the "type" value, so a change to the
    /// request shape has to be made in both.
    /// </summary>
    public void ReqPayIapOrder(string serialNum, Action<JObject> callback, String goods_id = null)
    {
        string uri = Global.mCfg.OrderUrl + "/khpay/unifiedorder/index";
        var jreq = JObject.Parse("{}");
        jreq.Add("type", "apple");
        jreq.Add("serialNum", serialNum);
        jreq.Add("uid", Global.mPlayer["userId"]);
        jreq.Add("openId", Global.mPlayer["unionId"]);
        jreq.Add("platform", UIHelper.GetPlatformStr());
        jreq.Add("enterType", string.Empty);
        jreq.Add("channel", UIHelper.GetPlatformStr());
        jreq.Add("sign", string.Empty);
        if (goods_id != null)
        {
            jreq.Add("goods_id", goods_id);
        }

        var data = JObject.Parse("{}");
        data.Add("PayInfo", jreq.ToString());
        Global.mHttpUtil.Post_Backend(uri, data, (int ret, JObject resp) => {
            if (ret == 0)
            {
                if (callback != null)
                {
                    callback(resp);
                }
            }
        });
    }

	public void GetRewardList(Action<JObject> callback)
	{
		string uri = 	Global.mCfg.OrderUrl + "/khj/scgm/getexlist?userId=" + Global.mPlayer.GetValue("userId") + "&unionid=" + Global.mPlayer.GetValue("unionId") 
			+ "&seed=" + Global.mPlayer.GetValue("seed");
		Global.mHttpUtil.Get(uri, (int ret, string resp) => {
			if(ret == 0){
				if(callback != null) {
					// A body of two characters or fewer, such as "[]" or "", becomes an empty
					// object instead of reaching JObject.Parse, which accepts only an object.
					if(resp.Length <= 2) {
						callback(JObject.Parse("{}"));
					} else {
						callback(JObject.Parse(resp));
					}
				}
			}
		}, 10);
	}

	public void ResSendOrder( JObject param, Action<JObject> callback )
	{
		string uri = Global.mCfg.OrderUrl + "/khj/scgm/filladdress";
		Global.mHttpUtil.Post_Backend(uri, param, (int ret, JObject resp) => {
			if(ret == 0){
				if(callback != null) {
					callback(resp);
				}
			}
		}, true);
	}

	public void OpenGoodsDetail(int itemId)
	{
		// Integer division already truncates, e.g. itemId 20315 gives category 2, so the folder is
		// ".../p_image/lipstick/2/" and the file "20315.json".
		int category = (int)Mathf.Floor (itemId / 10000);
		string baseUrl = string.Format (Global.mCfg.ResUrl + "/p_image/lipstick/{0}/", category);
		string finalUrl = string.Format (baseUrl + "{0}.json", itemId);
		Global.mHttpUtil.Get (finalUrl, (int ret, string resp) => {
			if(ret == 0){
				JArray urlArr = JArray.Parse("[]");
				// The file is a JSON array of names; each is prefixed with the folder URL to make
				// full image URLs for "GoodsDetailView".
				JArray tmpArr = JArray.Parse(resp);
		        foreach (JToken token in tmpArr)
		        {
					urlArr.Add(baseUrl + (string)token);
		        }
				Global.mUIMgr.OpenPopUI("GoodsDetailView", urlArr);
			}
		}, 10);
	}

	public void ReqModifyPlayerInfo( JObject param, Action<JObject> callback )
	{
		string uri = Global.mCfg.OrderUrl + "/khj/phone/checkcode?" + GetUidSuffix();
		Global.mHttpUtil.Post_Backend(uri, param, (int ret, JObject resp) => {
			if(ret == 0 && callback != null){
				// A reply with no "code" gets code 0 added, so the callback can read code in every
				// case.
				if(resp["code"] == null){
					resp.Add("code", 0);
				}
				callback(resp);
			}
		}, true);
	}

	public void ReqGetVerifyCode( string phoneNum, Action<JObject> callback )
	{
		string uri = Global.mCfg.OrderUrl + "/khj/phone/sendcode?" + GetUidSuffix();
		var jsonObj = JObject.Parse("{}");
		jsonObj.Add("phone", phoneNum);
		Global.mHttpUtil.Post_Backend(uri, jsonObj, (int ret, JObject resp) => {
			if(ret == 0 && callback != null){
				// Same fill-in as ReqModifyPlayerInfo: a missing "code" is stored as 0 before the
				// callback.
				if(resp["code"] == null){
					resp.Add("code", 0);
				}
				callback(resp);
			}
		}, true);
	}

	public void ReqPhoneRewardCoin(Action<JObject> callback)
	{
		string uri = GetUrl ("configLipstick");
		var data = JObject.Parse("{}");
		data.Add("key", "setPhoneRewardCoin");
		Global.mHttpUtil.Post(uri, data.ToString(), (int ret, JObject resp) => {
			if(ret == 0){
				// Stored in player data before the callback check, so the value is kept even when
				// no callback is given.
				Global.mPlayer.UpdateDataByKey("setPhoneRewardCoin", resp["setPhoneRewardCoin"]);
				if(callback == null) {
					return;
				}

				callback(resp);
			}
		});
	}

	public void GetServerVersion(Action<JObject> callback)
	{
		string uri = Global.mCfg.ResUrl + "/ulipstick/version.txt";
		Global.mHttpUtil.Get(uri, (int ret, string respStr) => {
			if(ret == 0)
			{
				// The version file is parsed as a JSON object, and the callback is called without
				// a null check.
				callback(JObject.Parse(respStr));
			}
		}, 10);
	}

	/// <summary>
	/// Like the methods after it, posts a small or empty body and forwards the reply only when ret
	/// is 0 and a callback exists; errors are left to the callback to read.
	/// </summary>
	public void getPlayingList(int playType, Action<JObject> callback)
	{
		string uri = GetUrl ("eliminationAwardList");
		var data = JObject.Parse("{}");
		Global.mHttpUtil.Post(uri, data.ToString(), (int ret, JObject resp) => {
			if(ret == 0){
				if(callback == null) {
					return;
				}
				
				callback(resp);
			}
		});
	}

	public void getWinnerList(Action<JObject> callback)
	{
		string uri = GetUrl ("eliminationEndPeriodList");
		var data = JObject.Parse("{}");
		Global.mHttpUtil.Post(uri, data.ToString(), (int ret, JObject resp) => {
			if(ret == 0){
				if(callback == null) {
					return;
				}
				
				callback(resp);
			}
		});
	}

	public void getGameDetailData(int periodId, Action<JObject> callback)
	{
		string uri = GetUrl ("eliminationPeriodInfo");
		var data = JObject.Parse("{}");
		data.Add("periodId", periodId);
		Global.mHttpUtil.Post(uri, data.ToString(), (int ret, JObject resp) => {
			if(ret == 0){
				if(callback == null) {
					return;
				}
				
				callback(resp);
			}
		});
	}

	public void startHappyGame(int periodId, Action<JObject> callback)
	{
		string uri = GetUrl ("eliminationGameStart");
		var data = JObject.Parse("{}");
		data.Add("periodId", periodId);
		data.Add ("version", NativeHelper.GetInstance().GetAppVersionInfo());
		Global.mHttpUtil.Post(uri, data.ToString(), (int ret, JObject resp) => {
			if(ret == 0){
				if(callback == null) {
					return;
				}

				int errorCode = (int)resp["errorCode"];
				if(errorCode == 0)
				{
					var happyGameData = Global.mPlayer.getHappyGameData();
					// Clears the previous session first, since JObject.Add throws on a key that
					// already exists.
					happyGameData.RemoveAll();
					happyGameData.Add("periodId", periodId);
					happyGameData.Add("playingId", resp.GetValue("playingId"));
					happyGameData.Add("playingTime", resp.GetValue("playingTime"));
					happyGameData.Add("highestScore", resp.GetValue("highestScore"));
					happyGameData.Add("saveScoreTimeInterval", resp.GetValue("saveScoreTimeInterval"));
					happyGameData.Add("saveScoreValueInterval", resp.GetValue("saveScoreValueInterval"));
					// Each setting falls back to a constant when the key is absent, e.g. a reply
					// without "bomb" stores 2500. A key present with a JSON null is not C# null,
					// so it is stored as that null token.
					happyGameData.Add("colorBomb", (resp.GetValue("colorBomb") == null) ? 5000 : resp.GetValue("colorBomb"));
					happyGameData.Add("bomb", (resp.GetValue("bomb") == null) ? 2500 : resp.GetValue("bomb"));
					happyGameData.Add("striped", (resp.GetValue("striped") == null) ? 1000 : resp.GetValue("striped"));
					// The stored key is "normal" while the value is read from the reply key
					// "normalss".
					happyGameData.Add("normal", (resp.GetValue("normalss") == null) ? 100 : resp.GetValue("normalss"));
					happyGameData.Add("mapType", (resp.GetValue("mapType") == null) ? 9 : resp.GetValue("mapType") );
					// With no periodName in the reply, the numeric periodId is stored in its
					// place.
					happyGameData.Add("periodName", (resp.GetValue("periodName") == null) ? periodId : resp.GetValue("periodName") );
					happyGameData.Add("uploadScore", (resp.GetValue("uploadScore") == null) ? 200000 : resp.GetValue("uploadScore") );
					happyGameData.Add("timeAdded", (resp.GetValue("timeAdded") == null) ? 5 : resp.GetValue("timeAdded") );
					happyGameData.Add("prop", (resp.GetValue("prop") == null) ? 0 : resp.GetValue("prop") );
					happyGameData.Add("doubleTime", (resp.GetValue("doubleTime") == null) ? 0 : resp.GetValue("doubleTime") );
				}
				
				// Runs after the session data is filled, so the callback can read it; a nonzero
				// errorCode skips the fill but still reaches the callback.
				callback(resp);
			}
		});
	}

	public void endHappyGame(int playingId, int score, Action<JObject> callback, Action failCallback)
	{
		string uri = GetUrl ("eliminationGameOver");
		var data = JObject.Parse("{}");
		data.Add("playingId", playingId);
		data.Add("score", score);
		// The same truncated value goes into both the body and the signed string so the two agree.
		int timestamp = (int)(UIUtils.GetTimestamp()/1000);
		data.Add("time", timestamp);
		// The string joins field names and values in a fixed order plus a fixed suffix, e.g.
		// playingId 7, score 1200, seed S, time T gives "playingId7score1200seedStimeT" then the
		// suffix; any change to order or names changes the MD5 sign.
		string rawStr = string.Format("playingId{0}score{1}seed{2}time{3}SIGN_SALT_PLACEHOLDER", playingId, score, Global.mPlayer.GetValue("seed"), timestamp);
		string sign = UIUtils.Md5Sum(rawStr);
		data.Add("sign", sign);
		Global.mHttpUtil.Post(uri, data.ToString(), (int ret, JObject resp) => {
			if(ret == 0){
				if(callback == null) {
					return;
				}
				
				callback(resp);
			}
			else
			{
				// failCallback runs only on a transport failure; a server errorCode still goes to
				// callback.
				if(failCallback != null)
				{
					failCallback();
				}
			}
		});
	}

	public void getLastRankByAwardId(int AwardId, Action<JObject> callback)
	{
		string uri = GetUrl("eliminationAwardEndPeriodList");
		var data = JObject.Parse("{}");
		data.Add("awardId", AwardId);
		Global.mHttpUtil.Post(uri, data.ToString(), (int ret, JObject resp) => {
			if(ret == 0){
				if(callback == null) {
					return;
				}
				
				callback(resp);
			}
		});
	}

	public void getHistoryList(Action<JObject> callback)
	{
		string uri = GetUrl ("eliminationUserPlayingList");
		var data = JObject.Parse("{}");
		Global.mHttpUtil.Post(uri, data.ToString(), (int ret, JObject resp) => {
			if(ret == 0){
				if(callback == null) {
					return;
				}
				
				callback(resp);
			}
		});
	}

	public void GetExchangeHistory(int type, Action<JArray> callback)
	{
		string uri = Global.mCfg.OrderUrl + "/khj/appapi/exchange/";
		var data = JObject.Parse("{}");
		data.Add("uId", Global.mPlayer["userId"]);
		data.Add("unionId", Global.mPlayer["unionId"]);
		data.Add("type", type);
		Global.mHttpUtil.Post_Backend(uri, data, (int ret, JObject resp) => {
			if(ret == 0){
				// The "data" field holds a JSON array as a string, so it is parsed a second time
				// before being handed over.
				string respData = (string)resp["data"];
				callback(JArray.Parse(respData));
			}
		});
	}

	public void GetHappyGameRewardData(Action<JObject> callback)
	{
		string uri = GetUrl ("eliminationWinPeriodNotice");
		var data = JObject.Parse("{}");
		Global.mHttpUtil.Post(uri, data.ToString(), (int ret, JObject resp) => {
			if(ret == 0){
				if(callback == null) {
					return;
				}
				
				callback(resp);
			}
		});
	}

	public void updateHappyGameScore(int playingId, int score, Action<JObject> callback)
	{
		// Signed exactly like endHappyGame, but a transport failure has no failure callback.
		string uri = GetUrl ("eliminationSaveScore");
		var data = JObject.Parse("{}");
		data.Add("playingId", playingId);
		data.Add("score", score);
		int timestamp = (int)(UIUtils.GetTimestamp()/1000);
		data.Add("time", timestamp);
		string rawStr = string.Format("playingId{0}score{1}seed{2}time{3}SIGN_SALT_PLACEHOLDER", playingId, score, Global.mPlayer.GetValue("seed"), timestamp);
		string sign = UIUtils.Md5Sum(rawStr);
		data.Add("sign", sign);
		Global.mHttpUtil.Post(uri, data.ToString(), (int ret, JObject resp) => {
			if(ret == 0){
				if(callback == null) {
					return;
				}
				
				callback(resp);
			}
		});
	}

	public void ReqBindMasterCode(string code, Action<JObject> callback)
	{
		string uri = GetUrl ("bindCode");
		var data = JObject.Parse("{}");
		data.Add ("code", code);
		Global.mHttpUtil.Post (uri, data.ToString (), (int ret, JObject resp) => {
			if(ret == 0){
				if(callback == null) {
					return;
				}
				
				callback(resp);
			}
		});
	}

	public void ReqChargeCode(string code, Action<JObject> callback)
	{
		string uri = GetUrl ("cdkey");
		var data = JObject.Parse ("{}");
		data.Add ("code", code);
		Global.mHttpUtil.Post (uri, data.ToString (), (int ret, JObject resp) => {
			if(ret == 0){
				if(callback == null) {
					return;
				}
				
				callback(resp);
			}
		});
	}

	/// <summary>
	/// Generic form of the game-server methods for any api name and caller-built body.
	/// </summary>
	public void DoCommonRes(string api, JObject data, Action<JObject> callback)
	{
		string uri = GetUrl (api);
		Global.mHttpUtil.Post (uri, data.ToString (), (int ret, JObject resp) => {
			if(ret == 0){
				if(callback == null) {
					return;
				}
				
				callback(resp);
			}
		});
	}

	public void putRecordData(string periodName, int periodId, int uid, int playingId, int score, string data, Action<JObject> callback)
	{
		// Encodes the record's identity in the path, e.g. "P1", 3, 42, 7, 1200 ends in
		// "/P1_3/42_7_1200".
		string uri = string.Format(Global.mCfg.RecordUrl + "/UPLOAD_TOKEN_PLACEHOLDER/{0}_{1}/{2}_{3}_{4}", periodName, periodId, uid, playingId ,score);
		Global.mHttpUtil.putRecord (uri, data, (int ret, JObject resp) => {
			if(ret == 0){
				if(callback == null) {
					return;
				}
				
				callback(resp);
			}
		});
	}

	public void UseTimeProp(int playingId, Action<JObject> callback)
	{
		string uri = GetUrl("eliminationAddTime");
		var data = JObject.Parse("{}");
		data.Add("playingId", playingId);
		int timestamp = (int)(UIUtils.GetTimestamp()/1000);
		data.Add("time", timestamp);
		// The signed string has no score part: playingId, seed and time, then the suffix.
		string rawStr = string.Format("playingId{0}seed{1}time{2}SIGN_SALT_PLACEHOLDER", playingId, Global.mPlayer.GetValue("seed"), timestamp);
		string sign = UIUtils.Md5Sum(rawStr);
		data.Add("sign", sign);
		Global.mHttpUtil.Post(uri, data.ToString(), (int ret, JObject resp) => {
			if(ret == 0){
				if(callback == null) {
					return;
				}
				
				callback(resp);
			}
		});
	}
}
