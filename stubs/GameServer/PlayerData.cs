// Stand-in for the game's server: one player's state and one game's order.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class PlayerData
    {
        public int UserId, Sex = 1, Age, Coins, Free, Score, MinuteCards, Agent, Money, MasterId, SignDays, Games;
        public string UnionId, Seed, Name, Head, Phone = "", InviteCode, MasterName = "", SmsPhone, SmsCode;
        public DateTime MinuteCardEnd, RegTime = DateTime.Now;
        public DateTime? LastSign, WeekCardEnd, WeekRewardDay;
        public bool PhoneRewarded;
        public JObject Prizes = new JObject();      // order_id -> { order_id, goods_id, status, create_time, express_no }
        public JArray ScoreLog = new JArray(), ExchangeLog = new JArray(), MoneyLog = new JArray();
        public HashSet<string> UsedCodes = new HashSet<string>();
        public JObject Extra = new JObject();       // more getInfo fields set by other apis

        public bool SignedToday => LastSign == DateTime.Today;
        public int MinuteCardTime => Math.Max(0, (int)Math.Ceiling((MinuteCardEnd - DateTime.Now).TotalSeconds));

        public static string Time(DateTime t) => t.ToString("yyyy-MM-dd HH:mm:ss");

        public void AddScore(int change, string operParam = "")
        {
            Score += change;
            ScoreLog.Insert(0, Log(change, operParam));
        }

        public static JObject Log(int change, string operParam) =>
            new JObject { ["operParam"] = operParam, ["changeNum"] = (change > 0 ? "+" : "") + change, ["time"] = Time(DateTime.Now) };

        public JObject Figures() => new JObject
        {
            ["coins"] = Coins, ["free"] = Free, ["score"] = Score, ["minuteCard"] = MinuteCards, ["minuteCardTime"] = MinuteCardTime,
        };

        public JObject Info()
        {
            var o = Figures();
            o.Merge(new JObject
            {
                ["userId"] = UserId, ["unionId"] = UnionId, ["seed"] = Seed, ["nike"] = Name, ["headImage"] = Head,
                ["sex"] = Sex, ["age"] = Age, ["phone"] = Phone, ["agent"] = Agent, ["money"] = Money, ["inviteCode"] = InviteCode,
                ["masterId"] = MasterId, ["masterName"] = MasterName, ["isTodaySign"] = SignedToday,
            });
            o.Merge(Extra);
            return o;
        }
    }

    public class Order
    {
        public PlayerData Player;
        public int ItemId, Cost, Relives;
        public bool Ended, Scored;
    }
}
