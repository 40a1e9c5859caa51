// Part of the stand-in for the game's server: the happyGame ("elimination") apis and the record upload.
// A round is drawn when all its plays are taken and over; the best score wins the award.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        class Play { public int Id, Bot, Score, Added, Props; public PlayerData Player; public bool Over; public string Record; public DateTime Start = DateTime.Now; }

        class Round
        {
            public int Id, Award, ShowId, State, Total, Coin;
            public string Name;
            public long End;
            public Play Win;
            public bool Noticed;
            public List<Play> Plays = new List<Play>();
        }

        readonly List<Round> rounds = new List<Round>(), roundsDrawn = new List<Round>();
        int nextRound = 300, nextPlay = 5000;

        Round NewRound(int award, int showId, int state, int total, int coin)
        {
            int seq = rounds.Count(x => x.Award == award) + 1;
            var r = new Round { Id = ++nextRound, Award = award, ShowId = showId, State = state, Total = total, Coin = coin, Name = $"{award / 10000}{award % 100:D2}{seq:D3}" };
            rounds.Add(r);
            return r;
        }

        Play AddPlay(Round r, PlayerData p, int bot, int score, bool over)
        {
            var x = new Play { Id = ++nextPlay, Player = p, Bot = bot, Score = score, Over = over };
            r.Plays.Add(x);
            TryDraw(r);
            return x;
        }

        void TryDraw(Round r)
        {
            if (r.Plays.Count < r.Total || !r.Plays.All(y => y.Over)) return;
            r.Win = r.Plays.Aggregate((a, b) => b.Score > a.Score ? b : a);
            r.End = Now();
            roundsDrawn.Add(r);
            if (r.Win.Player != null)
            {
                r.Win.Player.Extra["eliminationWin"] = true;
                AddPrize(r.Win.Player, r.Award, 0);
            }
            NewRound(r.Award, r.ShowId, r.State, r.Total, r.Coin);
        }

        // best score per player of a round, highest first: (player, bot, score)
        static List<Play> Ranking(Round r) =>
            r.Plays.GroupBy(x => x.Player != null ? "p" + x.Player.UserId : "b" + x.Bot).Select(g => g.Aggregate((a, b) => b.Score > a.Score ? b : a))
                .Where(x => x.Score > 0).OrderByDescending(x => x.Score).ToList();

        static int Best(Round r, PlayerData p) => r.Plays.Where(x => x.Player == p).Select(x => x.Score).DefaultIfEmpty(0).Max();

        static int RankOf(Round r, PlayerData p) => Ranking(r).FindIndex(x => x.Player == p) + 1;

        JObject Ended(Round r) => new JObject
        {
            ["periodId"] = r.Id, ["awardId"] = r.Award, ["periodName"] = r.Name, ["endTime"] = r.End,
            ["winnerNick"] = NameOf(r.Win.Player, r.Win.Bot), ["winnerScore"] = r.Win.Score, ["winnerHeadImage"] = HeadOf(r.Win.Player, r.Win.Bot),
        };

        static JObject Listed(Round r) => new JObject { ["periodId"] = r.Id, ["awardId"] = r.Award, ["periodName"] = r.Name, ["showId"] = r.ShowId };

        // the open play of the player named by playingId, for the signed in-round calls
        JObject InRound(PlayerData p, JObject d, Func<Round, Play, JObject> then)
        {
            if (string.IsNullOrEmpty((string)d["sign"]) || d["time"] == null) return Fail(1206, "签名错误");
            int id = (int?)d["playingId"] ?? 0;
            var r = rounds.FirstOrDefault(x => x.Plays.Any(y => y.Id == id));
            var play = r?.Plays.First(y => y.Id == id);
            if (play == null || play.Player != p || play.Over) return Fail(1205, "本局游戏不存在或已结束");
            var o = then(r, play) ?? new JObject();
            if (o["errorCode"] != null) return o;
            o["playingId"] = id;
            o["score"] = play.Score;
            o["highestScore"] = Best(r, p);
            o["myRanking"] = RankOf(r, p);
            return o;
        }

        JObject Scored(Round r, Play play, JObject d, bool over)
        {
            play.Score = Math.Max(play.Score, (int?)d["score"] ?? 0);
            play.Over = over;
            if (over) TryDraw(r);
            return null;
        }

        // a play whose time (with added time and a minute of grace) has run out is over
        void Sweep()
        {
            foreach (var r in rounds.Where(x => x.End == 0).ToList())
            {
                foreach (var x in r.Plays.Where(x => !x.Over && x.Start.AddSeconds(settings.HappyGameRules["playingTime"] + x.Added + 60) < DateTime.Now)) x.Over = true;
                TryDraw(r);
            }
        }

        void RegisterElimination()
        {
            var rules = settings.HappyGameRules;
            void Register(string api, Func<PlayerData, JObject, JObject> h) => this.Register(api, (p, d) => { Sweep(); return h(p, d); });
            foreach (var s in settings.HappyRounds)
            {
                var r = NewRound(s[0], s[1], s[2], s[3], s[4]);
                for (int i = 0; i < s[6]; i++, r = rounds.Last())
                    while (r.End == 0) AddPlay(r, null, random.Next(settings.BotNames.Length), 100 * random.Next(20, 400), true);
                for (int i = 0; i < Math.Min(s[5], s[3] - 1); i++) AddPlay(r, null, random.Next(settings.BotNames.Length), 100 * random.Next(20, 400), true);
                for (int i = 0; i < s[6]; i++) rounds[rounds.Count - 2 - i].End -= 86400 * (i + 1);
            }
            JArray Open(int state) => new JArray(rounds.Where(r => r.End == 0 && r.State == state).Select(Listed));
            Register("eliminationAwardList", (p, d) => new JObject { ["playingList"] = Open(0), ["pausedList"] = Open(1), ["todaySoldOutList"] = Open(2) });
            Register("eliminationPeriodInfo", (p, d) =>
            {
                var r = rounds.FirstOrDefault(x => x.Id == ((int?)d["periodId"] ?? 0));
                if (r == null) return Fail(1201, "本期游戏不存在");
                return new JObject
                {
                    ["periodId"] = r.Id, ["periodName"] = r.Name, ["lipstickID"] = r.Award, ["state"] = r.State, ["coin"] = r.Coin,
                    ["totalPlayingNum"] = r.Total, ["curPlayingNum"] = r.Plays.Count, ["myHighest"] = Best(r, p), ["myRanking"] = RankOf(r, p),
                    ["periodRankingList"] = new JArray(Ranking(r).Select((x, i) => new JObject
                    {
                        ["nick"] = NameOf(x.Player, x.Bot), ["headImage"] = HeadOf(x.Player, x.Bot), ["score"] = x.Score, ["ranking"] = i + 1,
                    })),
                };
            });
            Register("eliminationAwardEndPeriodList", (p, d) => new JObject
            {
                ["awardEndPeriodList"] = new JArray(roundsDrawn.AsEnumerable().Reverse().Where(r => r.Award == ((int?)d["awardId"] ?? 0)).Select(Ended)),
            });
            Register("eliminationEndPeriodList", (p, d) => new JObject { ["endPeriodList"] = new JArray(roundsDrawn.AsEnumerable().Reverse().Select(Ended)) });
            Register("eliminationUserPlayingList", (p, d) => new JObject
            {
                ["userPlayingList"] = new JArray(rounds.Where(r => r.Plays.Any(x => x.Player == p)).OrderByDescending(r => r.Plays.Last(x => x.Player == p).Id).Select(r =>
                {
                    var o = r.End == 0 ? Listed(r) : Ended(r);
                    o["myHighest"] = Best(r, p);
                    o["myRanking"] = RankOf(r, p);
                    o["myPlayingNum"] = r.Plays.Count(x => x.Player == p);
                    o["winState"] = r.End == 0 ? 0 : r.Win.Player == p ? 1 : 2;
                    return o;
                })),
            });
            Register("eliminationWinPeriodNotice", (p, d) =>
            {
                var won = roundsDrawn.Where(r => r.Win.Player == p && !r.Noticed).ToList();
                won.ForEach(r => r.Noticed = true);
                p.Extra["eliminationWin"] = false;
                var o = new JObject { ["eliminationWin"] = false };
                if (won.Count > 0)
                    o["winPeriodNotice"] = new JArray(won.Select(r => new JObject
                    {
                        ["periodId"] = r.Id, ["periodName"] = r.Name, ["awardId"] = r.Award, ["winnerScore"] = r.Win.Score,
                    }));
                return o;
            });
            Register("eliminationGameStart", (p, d) =>
            {
                var r = rounds.FirstOrDefault(x => x.Id == ((int?)d["periodId"] ?? 0));
                if (r == null) return Fail(1201, "本期游戏不存在");
                if (r.End != 0 || r.Plays.Count >= r.Total) return Fail(1203, "本期游戏已结束,正在开奖中");
                if (r.State == 1) return Fail(1202, "本期游戏已暂停");
                if (r.State == 2) return Fail(1204, "今日已售罄,请明天再来");
                if (p.Coins < r.Coin) return Fail(101, "金币不足");
                int best = Best(r, p);
                p.Coins -= r.Coin;
                var o = JObject.FromObject(rules);
                o["coins"] = p.Coins;
                o["playingId"] = AddPlay(r, p, 0, 0, false).Id;
                o["highestScore"] = best;
                o["periodName"] = r.Name;
                return o;
            });
            Register("eliminationSaveScore", (p, d) => InRound(p, d, (r, play) => Scored(r, play, d, false)));
            Register("eliminationGameOver", (p, d) => InRound(p, d, (r, play) => Scored(r, play, d, true)));
            Register("eliminationAddTime", (p, d) => InRound(p, d, (r, play) =>
            {
                if (play.Props >= rules["prop"]) return Fail(1207, "加时道具已用完");
                play.Props++;
                play.Added += rules["timeAdded"];
                return new JObject { ["timeAdded"] = rules["timeAdded"], ["addedTime"] = play.Added, ["prop"] = rules["prop"] - play.Props };
            }));
            // putRecordData: PUT RecordUrl/<token>/<periodName>_<periodId>/<uid>_<playingId>_<score>, body Base64 of the record
            Route("PUT", "/record/", (path, q, b) =>
            {
                var m = Regex.Match(path, @"^/record/[^/]+/(.+)_(\d+)/(\d+)_(\d+)_(\d+)$");
                var r = m.Success ? rounds.FirstOrDefault(x => x.Id.ToString() == m.Groups[2].Value && x.Name == m.Groups[1].Value) : null;
                var play = r?.Plays.FirstOrDefault(x => x.Id.ToString() == m.Groups[4].Value && x.Player?.UserId.ToString() == m.Groups[3].Value);
                if (play == null) return (404, "text/plain", Encoding.UTF8.GetBytes("no such playing"));
                var text = Encoding.UTF8.GetString(b);
                try { text = Encoding.UTF8.GetString(Convert.FromBase64String(text)); } catch (FormatException) { }
                play.Record = text;
                return Text("");
            });
        }
    }
}
