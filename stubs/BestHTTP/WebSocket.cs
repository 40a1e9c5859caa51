// Stand-in for BestHTTP's WebSocket: a ClientWebSocket whose events are posted to the main thread.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP.WebSocket
{
    public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
    public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);
    public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, UInt16 code, string message);
    public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, Exception ex);

    public class WebSocket
    {
        readonly Uri uri;
        readonly ClientWebSocket socket = new ClientWebSocket();
        readonly CancellationTokenSource cts = new CancellationTokenSource();
        int ended;
        volatile bool closing;

        public OnWebSocketOpenDelegate OnOpen;
        public OnWebSocketMessageDelegate OnMessage;
        public OnWebSocketClosedDelegate OnClosed;
        public OnWebSocketErrorDelegate OnError;

        public WebSocket(Uri uri)
        {
            this.uri = uri;
            InternalRequest = new HTTPRequest(uri);
            socket.Options.CollectHttpResponseDetails = true;
        }

        public HTTPRequest InternalRequest { get; }

        public void Open()
        {
            StandIn.Loop.BeginWork();
            Task.Run(Connect);
        }

        public void Close()
        {
            if (closing) return;
            closing = true;
            if (socket.State == WebSocketState.Open)
                _ = socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "Bye!", CancellationToken.None)
                    .ContinueWith(t => { if (t.IsFaulted) cts.Cancel(); });
            else
                cts.Cancel();
        }

        async Task Connect()
        {
            try
            {
                await socket.ConnectAsync(uri, cts.Token);
            }
            catch (Exception e)
            {
                if (closing) End(() => OnClosed?.Invoke(this, 1000, "Bye!"));
                else Fail(e);
                StandIn.Loop.EndWork();
                return;
            }
            StandIn.Loop.Post(() => OnOpen?.Invoke(this));
            StandIn.Loop.EndWork();
            await Receive();
        }

        async Task Receive()
        {
            var buffer = new byte[8192];
            var text = new MemoryStream();
            try
            {
                while (true)
                {
                    WebSocketReceiveResult r = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), cts.Token);
                    if (r.MessageType == WebSocketMessageType.Close)
                    {
                        if (socket.State == WebSocketState.CloseReceived)
                            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        ushort code = (ushort)(r.CloseStatus ?? WebSocketCloseStatus.NormalClosure);
                        string reason = r.CloseStatusDescription ?? "";
                        End(() => OnClosed?.Invoke(this, code, reason));
                        return;
                    }
                    // Binary frames are skipped, so only text messages reach the caller; BestHTTP
                    // would pass them to an OnBinary event, which this stub does not have.
                    if (r.MessageType != WebSocketMessageType.Text) continue;
                    text.Write(buffer, 0, r.Count);
                    if (!r.EndOfMessage) continue;
                    string message = Encoding.UTF8.GetString(text.ToArray());
                    text.SetLength(0);
                    StandIn.Loop.Post(() => OnMessage?.Invoke(this, message));
                }
            }
            catch (Exception e)
            {
                if (closing) End(() => OnClosed?.Invoke(this, 1000, "Bye!"));
                else Fail(e);
            }
            finally
            {
                socket.Dispose();
            }
        }

        void Fail(Exception e)
        {
            var status = socket.HttpStatusCode;
            End(() =>
            {
                if (status != 0) InternalRequest.Response = new HTTPResponse((int)status, status.ToString(), null);
                InternalRequest.Exception = e;
                InternalRequest.State = HTTPRequestStates.Error;
                OnError?.Invoke(this, e);
            });
        }

        void End(Action report)
        {
            if (Interlocked.Exchange(ref ended, 1) == 0) StandIn.Loop.Post(report);
        }
    }
}
