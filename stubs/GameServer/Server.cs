// Stand-in for the game's HTTP + WebSocket server: in memory, on one local port.
// Adding apis (in another file of this partial class): implement RegisterMore() once and call
// Register("api", (player, data) => answer) for BaseUrl apis (errorCode 0 is added when absent),
// or Route("PUT", "/record/", (path, query, body) => (status, contentType, bytes)) for raw paths
// (the longest matching prefix wins). Every handler runs under lock(this).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        protected readonly Settings settings;
        protected readonly Dictionary<string, PlayerData> players = new Dictionary<string, PlayerData>();
        protected readonly Dictionary<string, Order> orders = new Dictionary<string, Order>();
        protected string Root = "http://127.0.0.1:7450";
        readonly Dictionary<string, Func<PlayerData, JObject, JObject>> apis = new Dictionary<string, Func<PlayerData, JObject, JObject>>();
        readonly List<(string method, string prefix, Func<string, NameValueCollection, byte[], (int, string, byte[])> handler)> routes =
            new List<(string, string, Func<string, NameValueCollection, byte[], (int, string, byte[])>)>();
        readonly List<WebSocket> sockets = new List<WebSocket>();
        HttpListener listener;
        int nextUserId = 100001, nextOrder;

        public Server(Settings settings = null)
        {
            this.settings = settings ?? new Settings();
            Route("POST", "/api/", Api);
            RegisterMain();
            RegisterBackend();
            RegisterMore();
        }

        partial void RegisterMore();

        protected void Register(string api, Func<PlayerData, JObject, JObject> handler) => apis[api] = handler;

        protected void Route(string method, string prefix, Func<string, NameValueCollection, byte[], (int, string, byte[])> handler) =>
            routes.Add((method, prefix, handler));

        public PlayerData Player(string unionId) { lock (this) return players.TryGetValue(unionId ?? "", out var p) ? p : null; }

        public void Start(string prefix = "http://127.0.0.1:7450/")
        {
            Root = prefix.TrimEnd('/');
            // A port just given up by an earlier run on this machine may take a moment to free.
            for (int tries = 0; ; tries++)
            {
                listener = new HttpListener();
                listener.Prefixes.Add(Root + "/");
                try { listener.Start(); break; }
                catch (HttpListenerException) when (tries < 100) { listener.Close(); Thread.Sleep(200); }
            }
            Task.Run(Accept);
        }

        public void Stop()
        {
            lock (sockets) foreach (var s in sockets) s.Abort();
            listener?.Stop();
            listener?.Close();
        }

        async Task Accept()
        {
            while (true)
            {
                HttpListenerContext c;
                try { c = await listener.GetContextAsync(); } catch { return; }
                _ = Task.Run(() => Handle(c));
            }
        }

        async Task Handle(HttpListenerContext c)
        {
            var rq = c.Request;
            string path = rq.Url.AbsolutePath;
            if (path == "/ws" && rq.IsWebSocketRequest) { await Socket(c); return; }
            var body = new MemoryStream();
            rq.InputStream.CopyTo(body);
            var query = HttpUtility.ParseQueryString(rq.Url.Query);
            (int, string, byte[]) r = (404, "text/plain", Encoding.UTF8.GetBytes("not found"));
            var route = routes.Where(x => x.method == rq.HttpMethod && path.StartsWith(x.prefix)).OrderByDescending(x => x.prefix.Length).FirstOrDefault();
            try { if (route.handler != null) lock (this) r = route.handler(path, query, body.ToArray()); }
            catch (Exception e) { r = (500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); }
            try
            {
                c.Response.StatusCode = r.Item1;
                c.Response.ContentType = r.Item2;
                c.Response.ContentLength64 = r.Item3.Length;
                c.Response.OutputStream.Write(r.Item3, 0, r.Item3.Length);
                c.Response.Close();
            }
            catch (Exception) { }
        }

        (int, string, byte[]) Api(string path, NameValueCollection query, byte[] body)
        {
            string api = path.Substring(5), uid = query["unionId"] ?? "";
            var text = Encoding.UTF8.GetString(body);
            var data = text.Length == 0 ? new JObject() : JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(text)));
            if (api == "getInfo" && uid.Length > 0 && !players.ContainsKey(uid))
            {
                players[uid] = NewPlayer(uid);
                players[uid].Seed = Guid.NewGuid().ToString("N").Substring(0, 12);
            }
            JObject ans;
            if (!apis.TryGetValue(api, out var h)) ans = Err(111);
            else if (!players.TryGetValue(uid, out var p)) ans = Err(110);
            else ans = h(p, data);
            if (ans["errorCode"] == null) ans["errorCode"] = 0;
            return Text(Convert.ToBase64String(Encoding.UTF8.GetBytes(ans.ToString(Formatting.None))));
        }

        PlayerData NewPlayer(string uid)
        {
            var s = settings;
            var p = new PlayerData
            {
                UserId = nextUserId++, UnionId = uid, Coins = s.Coins, Free = s.Free, Score = s.Score, MinuteCards = s.MinuteCards,
                Agent = s.Agent ? 1 : 0, Money = s.Money,
            };
            p.Name = "玩家" + p.UserId;
            p.InviteCode = p.UserId.ToString();
            p.Head = Root + "/res/head/" + p.UserId + ".png";
            if (s.WeekCard) p.WeekCardEnd = DateTime.Today.AddDays(s.WeekCardDays);
            foreach (var g in s.Prizes) AddPrize(p, g[0], g[1]);
            foreach (var l in s.ScoreLog) p.ScoreLog.Insert(0, PlayerData.Log(l[1], l[0] == 0 ? "" : l[0].ToString()));
            return p;
        }

        protected string NewOrderId() => DateTime.Now.ToString("yyyyMMddHHmmss") + (++nextOrder).ToString("D6");

        protected void AddPrize(PlayerData p, int goodsId, int status)
        {
            var id = NewOrderId();
            p.Prizes[id] = new JObject
            {
                ["order_id"] = id, ["goods_id"] = goodsId, ["status"] = status, ["create_time"] = PlayerData.Time(DateTime.Now),
                ["express_no"] = status == 2 ? "SF" + id.Substring(id.Length - 10) : "",
            };
            p.ExchangeLog.Insert(0, PlayerData.Log(1, goodsId.ToString()));
        }

        protected static JObject Err(int code) => new JObject { ["errorCode"] = code };

        protected static (int, string, byte[]) Text(string s, string type = "text/plain") => (200, type + "; charset=utf-8", Encoding.UTF8.GetBytes(s));

        protected static (int, string, byte[]) Json(JToken o) => Text(o.ToString(Formatting.None), "application/json");

        public void PushNotice(string text)
        {
            lock (sockets) foreach (var s in sockets) Send(s, text);
        }

        static void Send(WebSocket s, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(Convert.ToBase64String(Encoding.UTF8.GetBytes(text)));
            try { s.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).Wait(); } catch (Exception) { }
        }

        async Task Socket(HttpListenerContext c)
        {
            WebSocket ws;
            try { ws = (await c.AcceptWebSocketAsync(null)).WebSocket; } catch (Exception) { return; }
            lock (sockets) { Send(ws, settings.Announcement); sockets.Add(ws); }
            var buf = new byte[1024];
            try { while (ws.State == WebSocketState.Open && (await ws.ReceiveAsync(new ArraySegment<byte>(buf), CancellationToken.None)).MessageType != WebSocketMessageType.Close) { } }
            catch (Exception) { }
            lock (sockets) sockets.Remove(ws);
            try { await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); } catch (Exception) { }
        }
    }
}
