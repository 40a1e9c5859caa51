/*
 * Lazily created singleton around one BestHTTP WebSocket to the configured URL. Init builds the
 * socket, attaches the open, message, error and close handlers, then opens it. Connect and Close
 * use that same socket, so Init must run before either. Each incoming text message is
 * Base64-decoded to UTF-8, logged and broadcast as the OnPaoMaDeng event, while the other handlers
 * only log.
 */
using BestHTTP.WebSocket;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Timers;

public class WebsIns
{
    /// <summary>
    /// 唯一实例
    /// </summary>
    private static WebsIns instance;

    public InputField msg;
    public Text console;

    /// <summary>
    /// 唯一实例
    /// </summary>
    public static WebsIns Instance
    {
        get
        {
            if (instance == null)
            {
                // Created on first access with no locking.
                instance = new WebsIns();
            }

            return instance;
        }
    }

    private WebSocket webSocket;
    /// <summary>
    /// Read once when the instance is created, so Init uses whatever value url holds at that
    /// moment.
    /// </summary>
    public string url = Global.mCfg.WbsocketUrl;

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init() {
       
        webSocket = new WebSocket(new Uri(url));
        webSocket.OnOpen += OnOpen;
        webSocket.OnMessage += OnMessageReceived;
        webSocket.OnError += OnError;
        webSocket.OnClosed += OnClosed;
        Connect();
        return;
        
    }

    /// <summary>
    /// 连接
    /// </summary>
    public void Connect()
    {
        webSocket.Open();
    }

    private byte[] getBytes(string message)
    {
        return System.Text.Encoding.Default.GetBytes(message);
    }

    /// <summary>
    /// 关闭
    /// </summary>
    public void Close()
    {
        webSocket.Close();
    }

    private void OnOpen(WebSocket ws)
    {

        Debuger.Log("connected");
    }

    private void OnMessageReceived(WebSocket ws, string message)
    {
        // A message that is not valid Base64 makes FromBase64String throw before anything is
        // broadcast.
        var bytes = Convert.FromBase64String(message);
        var notice = System.Text.Encoding.UTF8.GetString(bytes);
        Debuger.Log($"websocket  message {notice}");
        EventKit.Broadcast<string>("OnPaoMaDeng", notice);
       

    }

    private void OnClosed(WebSocket ws, UInt16 code, string message)
    {
        Debuger.Log(message);
    }

    private void OnError(WebSocket ws, Exception ex)
    {
        // When the server sent an HTTP reply, its status code and message replace the exception's
        // message.
        string errorMsg = ex != null ? ex.Message : string.Empty;
        // Response is null when no HTTP reply arrived, and the exception's message is logged
        // instead.
        if (ws.InternalRequest.Response != null)
        {
            errorMsg = string.Format("Status Code from Server: {0} and Message: {1}",
                                            ws.InternalRequest.Response.StatusCode,
                                            ws.InternalRequest.Response.Message);
        }
        Debuger.Log(errorMsg);
       
    }
}
