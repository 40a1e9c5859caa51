// Part of the stand-in for the game's server: the lottery ("duobao") apis, drawn when a period's last code is sold.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        const int FirstCode = 10000001;

        class Sale { public PlayerData Player; public int Bot, First, Count; public long Time; }

        class LotPeriod
        {
            public int Id, Goods, Price, Total, WinCode;
            public long End;
            public Sale Win;
            public List<Sale> Sales = new List<Sale>();
            public int Sold => Sales.Sum(s => s.Count);
        }

        readonly List<LotPeriod> lotPeriods = new List<LotPeriod>(), lotDrawn = new List<LotPeriod>();
        int nextLotPeriod = 1000;

        partial void RegisterMore()
        {
            RegisterLottery();
            RegisterElimination();
        }

        static long Now() => DateTimeOffset.Now.ToUnixTimeSeconds();

        static JObject Fail(int code, string msg) => new JObject { ["errorCode"] = code, ["errorMsg"] = msg };

        string NameOf(PlayerData p, int bot) => p?.Name ?? settings.BotNames[bot % settings.BotNames.Length];

        string HeadOf(PlayerData p, int bot) => p?.Head ?? $"{Root}/res/head/bot{bot % settings.BotNames.Length}.png";

        // the open period of a goods: a drawn period is at once followed by a new one
        LotPeriod OpenPeriod(int goods) => lotPeriods.LastOrDefault(x => x.Goods == goods);

        LotPeriod NewLotPeriod(int goods, int price, int total)
        {
            var r = new LotPeriod { Id = ++nextLotPeriod, Goods = goods, Price = price, Total = total };
            lotPeriods.Add(r);
            return r;
        }

        Sale Sell(LotPeriod r, PlayerData p, int bot, int n)
        {
            var s = new Sale { Player = p, Bot = bot, First = FirstCode + r.Sold, Count = Math.Min(n, r.Total - r.Sold), Time = Now() };
            r.Sales.Add(s);
            if (r.Sold < r.Total) return s;
            r.WinCode = FirstCode + random.Next(r.Total);
            r.Win = r.Sales.First(x => r.WinCode < x.First + x.Count);
            r.End = Now();
            lotDrawn.Add(r);
            // only the winner is told: Duobao opens DBWinDetail, which shows a won period
            if (r.Win.Player != null) { r.Win.Player.Extra["lotteryWin"] = true; AddPrize(r.Win.Player, r.Goods, 0); }
            NewLotPeriod(r.Goods, r.Price, r.Total);
            return s;
        }

        void BotsBuy(LotPeriod r, int n)
        {
            for (int left = n; left > 0;)
            {
                int k = Math.Min(left, 1 + random.Next(Math.Max(1, n / 2)));
                Sell(r, null, random.Next(settings.BotNames.Length), k);
                left -= k;
            }
        }

        // the player's codes of a period as runs [first, count]
        static JArray Runs(LotPeriod r, PlayerData p)
        {
            var runs = new JArray();
            foreach (var s in r.Sales.Where(x => x.Player == p))
                if (runs.Last is JArray l && (long)l[0] + (int)l[1] == s.First) l[1] = (int)l[1] + s.Count;
                else runs.Add(new JArray(s.First, s.Count));
            return runs;
        }

        JObject Drawn(LotPeriod r, PlayerData p = null)
        {
            var o = new JObject { ["id"] = r.Goods, ["pi"] = r.Id, ["et"] = r.End };
            if (p != null)
            {
                o["tn"] = r.Sales.Where(x => x.Player == p).Sum(x => x.Count);
                o["ws"] = r.End == 0 ? 0 : r.Win.Player == p ? 1 : 2;
            }
            if (r.End == 0) return o;
            o["wc"] = r.WinCode;
            o["wn"] = NameOf(r.Win.Player, r.Win.Bot);
            o["wh"] = HeadOf(r.Win.Player, r.Win.Bot);
            return o;
        }

        void RegisterLottery()
        {
            foreach (var g in settings.LotteryGoods)
            {
                NewLotPeriod(g[0], g[1], g[2]);
                for (int i = 0; i < g[4]; i++) BotsBuy(OpenPeriod(g[0]), g[2]);
                BotsBuy(OpenPeriod(g[0]), Math.Min(g[3], g[2] - 1));
            }
            Register("lotteryCurPeriodList", (p, d) => new JObject
            {
                ["curPeriodList"] = new JArray(settings.LotteryGoods.Select(g => OpenPeriod(g[0]))
                    .Select(r => new JObject { ["id"] = r.Goods, ["pi"] = r.Id, ["st"] = r.Sold, ["tt"] = r.Total })),
            });
            Register("lotteryCurTreasureDetail", (p, d) =>
            {
                var r = OpenPeriod((int?)d["treasureId"] ?? 0);
                if (r == null) return Fail(1101, "夺宝商品不存在");
                return new JObject
                {
                    ["id"] = r.Goods, ["periodId"] = r.Id, ["totalTicketNum"] = r.Total, ["soldTicketNum"] = r.Sold, ["ticketCodes"] = Runs(r, p),
                    ["curPeriodPurchaseRecord"] = new JArray(r.Sales.AsEnumerable().Reverse().Select(s => new JObject
                    {
                        ["un"] = NameOf(s.Player, s.Bot), ["uh"] = HeadOf(s.Player, s.Bot), ["tn"] = s.Count, ["tm"] = s.Time,
                    })),
                    ["endPeriodWinRecord"] = new JArray(lotDrawn.AsEnumerable().Reverse().Where(x => x.Goods == r.Goods).Select(x => Drawn(x))),
                };
            });
            Register("lotteryBuyTicket", (p, d) =>
            {
                var r = OpenPeriod((int?)d["treasureId"] ?? 0);
                int n = (int?)d["changeNum"] ?? 0;
                if (r == null) return Fail(1101, "夺宝商品不存在");
                if (n <= 0) return Fail(1103, "购买数量不正确");
                n = Math.Min(n, r.Total - r.Sold);
                if (p.Score < n * r.Price) return Fail(1102, "积分不足");
                p.AddScore(-n * r.Price, r.Goods.ToString());
                var s = Sell(r, p, 0, n);
                var o = p.Figures();
                o["periodId"] = r.Id;
                o["changeNum"] = s.Count;
                o["time"] = s.Time;
                if (p.Extra["lotteryWin"] != null) o["lotteryWin"] = p.Extra["lotteryWin"];
                return o;
            });
            Register("lotteryPeriodIdUserCodes", (p, d) =>
            {
                var r = lotPeriods.FirstOrDefault(x => x.Id == ((int?)d["periodId"] ?? 0));
                return r == null ? Fail(1104, "期号不存在") : new JObject { ["periodId"] = r.Id, ["ticketCodes"] = Runs(r, p) };
            });
            Register("lotteryParticipationRecord", (p, d) => new JObject
            {
                ["participationRecord"] = new JArray(lotPeriods.Where(r => r.Sales.Any(s => s.Player == p)).OrderByDescending(r => r.Id).Select(r => Drawn(r, p))),
            });
            Register("lotteryEndPeriodList", (p, d) => new JObject { ["endPeriodList"] = new JArray(lotDrawn.AsEnumerable().Reverse().Select(r => Drawn(r))) });
            Register("lotteryWinInfo", (p, d) =>
            {
                p.Extra["lotteryWin"] = false;
                return new JObject { ["winInfo"] = new JArray(lotDrawn.AsEnumerable().Reverse().Where(r => r.Win.Player == p).Select(r => Drawn(r, p))) };
            });
        }
    }
}
