// Stand-in for the game's server: the OrderUrl form apis (pay orders, prizes, phone, histories) and the /res host.
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGP4DwQACfsD/fteaysAAAAASUVORK5CYII=");
        readonly Random random = new Random();

        void RegisterBackend()
        {
            Route("POST", "/khpay/unifiedorder/index", (path, q, b) =>
            {
                var info = JObject.Parse(Form(b)["PayInfo"] ?? "{}");
                string serial = (string)info["serialNum"] ?? "", goods = (string)info["goods_id"];
                var m = Regex.Match(serial, @"^(?:(bs|zk|dl)_)?(\d+)$");
                string data;
                if (Find(k => (string)info[k]) == null) data = Response("用户不存在");
                else if (m.Success || serial == "buy_goods" && goods != null)
                    data = $"alipay_sdk=standin&type={info["type"]}&out_trade_no={NewOrderId()}&uid={info["uid"]}&product={serial}" +
                           (m.Success ? "&total_amount=" + m.Groups[2].Value : "&goods_id=" + goods);
                else data = Response("商品不存在");
                return Json(new JObject { ["code"] = 0, ["data"] = data });
            });
            Route("POST", "/khj/scgm/filladdress", (path, q, b) =>
            {
                var info = JObject.Parse(Form(b)["Info"] ?? "{}");
                var p = Find(k => (string)info[k]);
                var ids = (info["orderId"] as JArray)?.Select(x => (string)x).ToList();
                if (p == null || ids == null || ids.Count == 0 || ids.Any(id => (int?)p.Prizes[id]?["status"] != 0)) return Json(Code(1, "订单不存在"));
                if (new[] { "receiveName", "phone", "address" }.Any(k => string.IsNullOrEmpty((string)info[k]))) return Json(Code(2, "地址不完整"));
                foreach (var id in ids)
                {
                    p.Prizes[id]["status"] = 1;
                    p.Prizes[id]["address"] = $"{info["receiveName"]} {info["phone"]} {info["address"]}";
                }
                return Json(Code(0, "下单成功"));
            });
            Route("POST", "/khj/phone/sendcode", (path, q, b) =>
            {
                var f = Form(b);
                var p = Find(k => q[k] ?? f[k]);
                string phone = f["phone"] ?? "";
                if (p == null) return Json(Code(1, "用户不存在"));
                if (!Regex.IsMatch(phone, @"^1\d{10}$")) return Json(Code(2, "手机号不正确"));
                p.SmsPhone = phone;
                p.SmsCode = random.Next(10000).ToString("D4");
                Console.WriteLine($"[sms] {phone} {p.SmsCode}");
                return Json(Code(0, "发送成功"));
            });
            Route("POST", "/khj/phone/checkcode", (path, q, b) =>
            {
                var f = Form(b);
                var p = Find(k => q[k] ?? f[k]);
                string phone = f["phone"] ?? "";
                if (p == null) return Json(Code(1, "用户不存在"));
                if (phone != p.Phone && (phone != p.SmsPhone || f["phone_valid"] != p.SmsCode)) return Json(Code(2, "验证码错误"));
                if (int.TryParse(f["sex"], out var sex)) p.Sex = sex;
                p.Age = int.TryParse(f["age"], out var age) ? age : 0;
                p.Phone = phone;
                p.SmsCode = null;
                int add = 0;
                if (phone.Length > 0 && !p.PhoneRewarded)
                {
                    p.PhoneRewarded = true;
                    p.Coins += settings.PhoneRewardCoin;
                    add = 1;
                }
                var r = Code(0, "修改成功");
                r["extra"] = new JObject { ["add_coin"] = add };
                return Json(r);
            });
            Route("POST", "/khj/appapi/exchange/", (path, q, b) =>
            {
                var f = Form(b);
                var p = Find(k => f[k]);
                if (p == null) return Json(Code(1, "用户不存在"));
                var r = Code(0, "");
                r["data"] = (f["type"] == "1" ? p.ScoreLog : p.ExchangeLog).ToString(Formatting.None);
                return Json(r);
            });
            Route("POST", "/khj/appapi/recordytw", (path, q, b) =>
            {
                var f = Form(b);
                var p = Find(k => f[k]);
                if (p == null) return Json(Code(1, "用户不存在"));
                int.TryParse(f["type"], out var type);
                if (type == 4)
                    return Json(new JArray(players.Values.Where(x => x.MasterId == p.UserId).Select(x => new JObject
                    {
                        ["id"] = x.UserId, ["nike"] = B64(x.Name), ["agent"] = x.Agent, ["regTime"] = PlayerData.Time(x.RegTime),
                    })));
                var rows = new JArray(p.MoneyLog.Where(x => (int)x["type"] == type));
                if (type == 3) return Json(rows);
                int Sum(int t) => p.MoneyLog.Where(x => (int)x["type"] == t).Sum(x => (int)x["changeNum"]);
                return Json(new JObject { ["code"] = 0, ["a_num"] = Sum(1), ["b_num"] = Sum(2), ["data"] = rows });
            });
            Route("GET", "/khj/scgm/getexlist", (path, q, b) => Json(Find(k => q[k])?.Prizes ?? new JObject()));
            Route("GET", "/res/", (path, q, b) =>
            {
                var m = Regex.Match(path, @"^/res/p_image/lipstick/(\d+)/(\d+)\.json$");
                if (m.Success && int.Parse(m.Groups[2].Value) / 10000 == int.Parse(m.Groups[1].Value))
                    return Json(new JArray(Enumerable.Range(1, settings.DetailPictures).Select(i => $"{m.Groups[2].Value}_{i}.png")));
                if (path.EndsWith("/version.txt")) return Json(new JObject { ["version"] = settings.Version });
                if (path.EndsWith(".png") || path.EndsWith(".jpg")) return (200, "image/png", Png);
                return (404, "text/plain", new byte[0]);
            });
        }

        static NameValueCollection Form(byte[] body) => HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));

        static JObject Code(int code, string response) => new JObject { ["code"] = code, ["response"] = response };

        static string Response(string text) => new JObject { ["response"] = text }.ToString(Formatting.None);

        static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));

        // the player named by a unionId/unionid or a uId/userId/uid field
        PlayerData Find(Func<string, string> get)
        {
            var u = get("unionId") ?? get("unionid");
            if (u != null && players.TryGetValue(u, out var p)) return p;
            var id = get("uId") ?? get("userId") ?? get("uid");
            return players.Values.FirstOrDefault(x => x.UserId.ToString() == id);
        }
    }
}
