// Stand-in for the game's server: the BaseUrl apis of the knife game, sign-in, codes and agents.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        void RegisterMain()
        {
            var codeUses = settings.CdKeys.ToDictionary(k => k.Key, k => k.Value[1]);
            Register("getInfo", (p, d) =>
            {
                int rewarded = 1;
                if (p.WeekCardEnd > DateTime.Now && p.WeekRewardDay != DateTime.Today)
                {
                    p.WeekRewardDay = DateTime.Today;
                    p.Coins += settings.WeekCardCoins;
                    rewarded = 0;
                }
                var o = p.Info();
                if (p.WeekCardEnd != null)
                {
                    o["cardExpiredTime"] = new DateTimeOffset(p.WeekCardEnd.Value).ToUnixTimeSeconds();
                    o["isCardGetReward"] = rewarded;
                }
                return o;
            });
            Register("getSignInfo", (p, d) => new JObject { ["config"] = settings.SignConfig, ["signDay"] = Streak(p), ["isTodaySign"] = p.SignedToday });
            Register("sign", (p, d) =>
            {
                if (p.SignedToday) return Err(103);
                int day = Streak(p), add = int.Parse(settings.SignConfig.Split(',')[day]);
                p.SignDays = day + 1;
                p.LastSign = DateTime.Today;
                p.Coins += add;
                var o = p.Figures();
                o["addCoins"] = add;
                o["isTodaySign"] = true;
                o["signDay"] = p.SignDays;
                return o;
            });
            Register("startGame", (p, d) =>
            {
                int id = (int?)d["index"] ?? 0, cost = (int?)d["cost"] ?? (settings.Costs.TryGetValue(id, out var c) ? c : settings.DefaultCost);
                if (p.MinuteCardTime > 0) { }
                else if (p.Free > 0 && cost <= 500) p.Free--;
                else if (p.Coins < cost) return Err(101);
                else p.Coins -= cost;
                var oid = NewOrderId();
                orders[oid] = new Order { Player = p, ItemId = id, Cost = cost };
                var o = p.Figures();
                o["orderId"] = oid;
                o["reliveConfig"] = settings.ReliveConfig;
                o["param"] = ++p.Games;
                return o;
            });
            Register("endGame", (p, d) =>
            {
                if (!Open(p, d, out var o)) return Err(104);
                o.Ended = true;
                if ((int?)d["isWin"] == 1)
                {
                    AddPrize(p, o.ItemId, 0);
                    PushNotice($"恭喜<color=#FFE400>{p.Name}</c>闯关成功，赢得一份奖品！");
                }
                return p.Figures();
            });
            Register("failNotice", (p, d) =>
            {
                if (!orders.TryGetValue((string)d["orderId"] ?? "", out var o) || o.Player != p || o.Scored) return Err(104);
                o.Scored = true;
                int level = Math.Clamp((int?)d["level"] ?? 1, 1, settings.LevelScore.Length), add = settings.LevelScore[level - 1];
                if (add > 0) p.AddScore(add);
                var r = p.Figures();
                r["addScore"] = add;
                return r;
            });
            Register("useCard", (p, d) =>
            {
                if (!Open(p, d, out var o)) return Err(104);
                var cfg = settings.ReliveConfig.Split(',');
                if (o.Relives >= cfg.Length) return Err(105);
                int cost = int.Parse(cfg[o.Relives]) * o.Cost / 100;
                if (p.Coins < cost) return Err(404);
                p.Coins -= cost;
                o.Relives++;
                var r = p.Figures();
                r["reliveUseCount"] = o.Relives;
                return r;
            });
            Register("useMinuteCard", (p, d) =>
            {
                if (p.MinuteCards <= 0 || p.MinuteCardTime > 0) return Err(102);
                p.MinuteCards--;
                p.MinuteCardEnd = DateTime.Now.AddSeconds(settings.MinuteCardSeconds);
                return p.Figures();
            });
            Register("configLipstick", (p, d) =>
                (string)d["key"] == "setPhoneRewardCoin" ? new JObject { ["setPhoneRewardCoin"] = settings.PhoneRewardCoin } : Err(112));
            Register("cdkey", (p, d) =>
            {
                var code = (string)d["code"] ?? "";
                if (p.UsedCodes.Contains(code)) return Err(1);
                if (!codeUses.TryGetValue(code, out var left)) return Err(2);
                if (left <= 0) return Err(3);
                int add = settings.CdKeys[code][0];
                if (add <= 0) return Err(4);
                codeUses[code] = left - 1;
                p.UsedCodes.Add(code);
                p.Coins += add;
                var r = p.Figures();
                r["addCoins"] = add;
                return r;
            });
            Register("bindCode", (p, d) =>
            {
                var master = players.Values.FirstOrDefault(x => x.InviteCode == (string)d["code"]);
                if (p.MasterId != 0) return Err(104);
                if (master == null) return Err(103);
                if (master == p) return Err(108);
                p.MasterId = master.UserId;
                p.MasterName = master.Name;
                master.Free += settings.BindFree;
                Commission(master, p, 1);
                var grandMaster = players.Values.FirstOrDefault(x => x.UserId == master.MasterId);
                if (grandMaster != null) Commission(grandMaster, p, 2);
                return new JObject { ["masterId"] = p.MasterId, ["masterName"] = p.MasterName };
            });
            Register("exchangeMoney", (p, d) =>
            {
                if (p.Money < 10000) return Err(105);
                p.MoneyLog.Insert(0, new JObject { ["type"] = 3, ["operParam"] = "", ["changeNum"] = p.Money, ["time"] = PlayerData.Time(DateTime.Now) });
                p.Money = 0;
                return new JObject { ["money"] = 0 };
            });
        }

        int Streak(PlayerData p) =>
            p.SignedToday ? p.SignDays : p.LastSign == DateTime.Today.AddDays(-1) ? p.SignDays % settings.SignConfig.Split(',').Length : 0;

        bool Open(PlayerData p, JObject d, out Order o) => orders.TryGetValue((string)d["orderId"] ?? "", out o) && o.Player == p && !o.Ended;

        void Commission(PlayerData agent, PlayerData from, int level)
        {
            if (agent.Agent == 0) return;
            int n = settings.BindMoney / level;
            agent.Money += n;
            agent.MoneyLog.Insert(0, new JObject
            {
                ["type"] = level, ["operParam"] = B64(from.UserId + "|" + from.Name), ["changeNum"] = n, ["time"] = PlayerData.Time(DateTime.Now),
            });
        }
    }
}
