using System;
using System.Timers;
using BestHTTP;
using Newtonsoft.Json.Linq;
using UnityEngine;
using System.Text;

/// <summary>
/// HTTP 工具类 (单例)
/// 基于 Best HTTP 实现封装
/// </summary>
public class HttpUtil
{
    /// <summary>
    /// 唯一实例
    /// </summary>
    private static HttpUtil instance;

    /// <summary>
    /// 构造 函数
    /// </summary>
    public HttpUtil()
    {
    }

    /// <summary>
    /// 唯一实例
    /// </summary>
    public static HttpUtil Instance
    {
        get
        {
            // Created on first access and reused for every later call.
            if (instance == null)
            {
                instance = new HttpUtil();
            }

            return instance;
        }
    }

    public string Base64Decode (string str)
    {
        // Throws FormatException when str is not valid Base64, and nothing here catches it.
        var bytes = Convert.FromBase64String (str);
        return Encoding.UTF8.GetString (bytes);
    }

    /// <summary>
    /// For example, "{}" (UTF-8 bytes 0x7B 0x7D) encodes to "e30=".
    /// </summary>
    public string Base64Encode (string str)
    {
        var bytes = Encoding.UTF8.GetBytes (str);
        return Convert.ToBase64String (bytes);
    }

    /// <summary>
    /// GET 请求
    /// </summary>
    /// <param name="url">请求URL</param>
    /// <param name="callback">回调方法</param>
    /// <param name="timeout">超时设置(默认10秒)</param>
    public void Get(string url, Action<int, string> callback, int timeout = 10)
    {
        // Callback codes shared by every request here: 0 success, -1 connection timeout, -2
        // processing timeout, -3 aborted, -4 error status or transport failure. The payload is
        // null for every non-zero code.
        if (Global.mCfg.G_debug) {
            Debuger.Log($"get url +{url}");
        }
        var req = new HTTPRequest(new Uri(url), HTTPMethods.Get, (request, response) =>
        {
            // Request states not listed in this switch end without the callback ever being
            // invoked.
            switch (request.State)
            {
                case HTTPRequestStates.Finished:

                    if (response.IsSuccess)
                    {

                        var str = response.DataAsText;
                        // This line logs regardless of G_debug, unlike the POST response log.
                        Debuger.Log($" [GET RESPONSE] :  {str}");
                        callback(0, str);

                    }
                    else
                    {

                        Debuger.LogWarning(string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                                              response.StatusCode,
                                              response.Message,
                                              response.DataAsText));

                        callback(-4, null);

                    }
                    break;
                // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
                case HTTPRequestStates.Error:
                    Debuger.LogError("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                    callback(-4, null);
                    break;

                // The request aborted, initiated by the user.
                case HTTPRequestStates.Aborted:
                    Debuger.LogWarning("Request Aborted!");
                    callback(-3, null);
                    break;

                // Connecting to the server is timed out.
                case HTTPRequestStates.ConnectionTimedOut:
                    Debuger.LogError("Connection Timed Out!");
                    callback(-1, null);
                    break;

                // The request didn't finished in the given time.
                case HTTPRequestStates.TimedOut:
                    Debuger.LogError("Processing the request Timed Out!");
                    callback(-2, null);
                    break;

            }
        });
        // Timeout covers the whole request in seconds, so 10 gives 00:00:10. Exceeding it reports
        // TimedOut (-2). A failed connection setup reports ConnectionTimedOut (-1) instead.
        req.Timeout = new TimeSpan(0, 0, timeout);
        req.Send();
    }

    /// <summary>
    /// Post 请求
    /// </summary>
    /// <param name="url">URL</param>
    /// <param name="paramData">参数</param>
    /// <param name="callback">回调方法</param>
    public void Post(string url, string paramData, Action<int, JObject> callback, bool noBase = false)
    {
        if (Global.mCfg.G_debug) {
            Debuger.Log($"post url +{url}");
            Debuger.Log($"post params +  {paramData}");
        }

        // By default the body is the Base64 of the UTF-8 text, and the response is expected in the
        // same encoding. Passing noBase skips both the request encoding and the response decoding.
        if (!noBase) {
            paramData = Base64Encode(paramData);
            if (Global.mCfg.G_debug) {
                Debuger.Log($"post params encode+  {paramData}");
            }
        }

        HTTPRequest req = new HTTPRequest(new Uri(url), HTTPMethods.Post, (request, response) =>
        {
            switch (request.State)
            {
                // The request finished without any problem.
                case HTTPRequestStates.Finished:
                    if (response.IsSuccess)
                    {

                        var str = response.DataAsText;
                        if (!noBase) {
                            // Decoding only happens for encoded requests, so a noBase response is
                            // parsed as plain text.
                            str = Base64Decode(str);
                        }
                        if (Global.mCfg.G_debug) {
                            Debuger.Log($" [POST RESPONSE] :  {str}");
                        }
                        // A body that is not a JSON object makes JObject.Parse throw here, and the
                        // callback is not reached.
                        callback(0, JObject.Parse(str));


                    }
                    else
                    {

                        Debuger.LogWarning(string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                                              response.StatusCode,
                                              response.Message,
                                              response.DataAsText));

                        callback(-4, null);

                    }
                    break;

                // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
                case HTTPRequestStates.Error:
                    Debuger.LogError("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                    callback(-4, null);
                    break;

                // The request aborted, initiated by the user.
                case HTTPRequestStates.Aborted:
                    Debuger.LogWarning("Request Aborted!");
                    callback(-3, null);
                    break;

                // Connecting to the server is timed out.
                case HTTPRequestStates.ConnectionTimedOut:
                    Debuger.LogError($"Connection Timed Out!    url = {url}");
                    callback(-1, null);
                    break;

                // The request didn't finished in the given time.
                case HTTPRequestStates.TimedOut:
                    Debuger.LogError($"Processing the request Timed Out!    url = {url}");
                    callback(-2, null);
                    break;

            }
        });

        // The body must be attached before Send. With noBase, the whole string becomes the name of
        // a single form field whose value is empty.
        if (!noBase) {
            req.RawData = Encoding.UTF8.GetBytes(paramData);
        } else {
            req.AddField(paramData, string.Empty);
        }
        req.Send();
    }


    public void Post_Backend (string url, JObject paramData, Action<int, JObject> callback, bool isJson = true)
    {
        // Params are logged through Unity's Debug, so they appear even when G_debug is off.
        UnityEngine.Debug.Log($"Post_Backend params +  {paramData}");

        HTTPRequest req = new HTTPRequest(new Uri(url), HTTPMethods.Post, (request, response) =>
        {
            switch (request.State)
            {
                // The request finished without any problem.
                case HTTPRequestStates.Finished:
                if (response.IsSuccess)
                {

                    var str = response.DataAsText;
                        if (Global.mCfg.G_debug) {
                            Debuger.Log($" [POST RESPONSE] :  {str}");
                        }
                        if (isJson) {
                            callback(0, JObject.Parse(str));
                        } else {
                            // Non-JSON bodies are wrapped as {"data": "<raw text>"}, so callers
                            // always receive a JObject.
                            var obj = JObject.Parse("{}");
                            obj.Add("data", str);
                            callback(0, obj);
                        }

                }
                else
                {

                    Debuger.LogWarning(string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                                              response.StatusCode,
                                              response.Message,
                                              response.DataAsText));

                    callback(-4, null);

                }
                break;

                // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
                case HTTPRequestStates.Error:
                    Debuger.LogError("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                    callback(-4, null);
                    break;

                // The request aborted, initiated by the user.
                case HTTPRequestStates.Aborted:
                    Debuger.LogWarning("Request Aborted!");
                    callback(-3, null);
                    break;

                // Connecting to the server is timed out.
                case HTTPRequestStates.ConnectionTimedOut:
                    Debuger.LogError("Connection Timed Out!");
                    callback(-1, null);
                    break;

                // The request didn't finished in the given time.
                case HTTPRequestStates.TimedOut:
                    Debuger.LogError("Processing the request Timed Out!");
                    callback(-2, null);
                    break;

            }
        });
        foreach (var item in paramData)
        {
            // Each value is cast to string, so nested objects or arrays in paramData make the cast
            // throw.
            req.AddField(item.Key, (string)item.Value);
        }
        req.Send();
    }

    public void putRecord(string url, string paramData, Action<int, JObject> callback, bool noBase = false) {
        if (Global.mCfg.G_debug) {
            Debuger.Log($"post url +{url}");
            Debuger.Log($"post params +  {paramData}");
        }

        if (!noBase) {
            paramData = Base64Encode(paramData);
            if (Global.mCfg.G_debug) {
                Debuger.Log($"post params encode+  {paramData}");
            }
        }
        var data = Encoding.UTF8.GetBytes(paramData);
        HTTPRequest req = new HTTPRequest(new Uri(url), HTTPMethods.Put, (request, response) =>
        {
            switch (request.State)
            {
                // The request finished without any problem.
                case HTTPRequestStates.Finished:
                if (response.IsSuccess)
                {
                        // Any 2xx status, such as 200 or 204, counts as success, and the callback
                        // then gets null.
                        if (response.StatusCode < 300) {
                            Debuger.Log("数据提交成功");
                            callback(0, null);
                        }
                }
                else
                {

                    Debuger.LogWarning(string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                                              response.StatusCode,
                                              response.Message,
                                              response.DataAsText));

                    callback(-4, null);

                }
                break;

                // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
                case HTTPRequestStates.Error:
                    Debuger.LogError("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                    callback(-4, null);
                    break;

                // The request aborted, initiated by the user.
                case HTTPRequestStates.Aborted:
                    Debuger.LogWarning("Request Aborted!");
                    callback(-3, null);
                    break;

                // Connecting to the server is timed out.
                case HTTPRequestStates.ConnectionTimedOut:
                    Debuger.LogError($"Connection Timed Out!    url = {url}");
                    callback(-1, null);
                    break;

                // The request didn't finished in the given time.
                case HTTPRequestStates.TimedOut:
                    Debuger.LogError($"Processing the request Timed Out!    url = {url}");
                    callback(-2, null);
                    break;

            }
        });

        // Encoding follows the same rules as Post, but the response body is never read or decoded.
        if (!noBase) {
            req.RawData = Encoding.UTF8.GetBytes(paramData);
        } else {
            req.AddField(paramData, string.Empty);
        }
        req.Send();

    }
}
