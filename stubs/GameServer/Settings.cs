// Stand-in for the game's server: the starting data of the in-memory server.
using System.Collections.Generic;

namespace GameServer
{
    public class Settings
    {
        public int Coins = 1000, Free = 1, Score = 500, MinuteCards = 1, MinuteCardSeconds = 600;
        public int[][] ScoreLog = { new[] { 0, 520 }, new[] { 10002, -20 } }; // a new player's score history, oldest first: goods id (0 none), change
        public bool WeekCard = false; // new players get a week card with today's reward pending
        public int WeekCardDays = 7, WeekCardCoins = 100;
        public bool Agent = false;
        public int Money = 0;                 // agent balance, thousandths of a yuan
        public int PhoneRewardCoin = 200, BindFree = 1, BindMoney = 1000;
        public string SignConfig = "10,20,30,40,50,60,100";
        public string ReliveConfig = "50,100,200";
        public int[] LevelScore = { 0, 10, 30 };  // score for failing at level 1, 2, 3
        public int DefaultCost = 300, DetailPictures = 2;
        public Dictionary<int, int> Costs = new Dictionary<int, int> { { 10001, 300 }, { 10002, 800 }, { 10003, 500 }, { 20001, 1000 }, { 20002, 200 } };
        public int[][] Prizes = { new[] { 10001, 0 }, new[] { 10002, 1 }, new[] { 10003, 2 } }; // goods id, status
        public Dictionary<string, int[]> CdKeys = new Dictionary<string, int[]>
        {
            { "888888", new[] { 500, 100 } }, // coins, uses left
            { "666666", new[] { 200, 1 } },
            { "999999", new[] { 300, 0 } },
            { "123456", new[] { 0, 100 } },   // no coins: invalid
        };
        public string Announcement = "欢迎来到<color=#FFE400>闯关大厅</c>，闯过三关赢取奖品！";
        public string Version = "1.0.0";
        // lottery: goods id and code price (as lotteryGoodsCfg), codes a period, codes of the open period already sold, periods already drawn
        public int[][] LotteryGoods = { new[] { 10002, 10, 100, 90, 2 }, new[] { 20001, 20, 50, 42, 1 } };
        public string[] BotNames = { "小鹿", "阿花", "橙子", "木木", "大熊" };   // the seeded other players
        // happyGame rounds: award id (propCfg), showId, state (0 playing, 1 paused, 2 sold out today), plays a period,
        // coins a play, plays of the open period already made, periods already ended
        public int[][] HappyRounds =
        {
            new[] { 10001, 3, 0, 3, 100, 2, 2 }, new[] { 20001, 1, 0, 20, 200, 4, 1 }, new[] { 10002, 4, 1, 10, 100, 0, 1 },
            new[] { 20002, 2, 2, 10, 100, 0, 0 }, new[] { 10003, 5, 0, 10, 300, 3, 1 },
        };
        public Dictionary<string, int> HappyGameRules = new Dictionary<string, int>   // eliminationGameStart's answer
        {
            { "playingTime", 90 }, { "saveScoreTimeInterval", 10 }, { "saveScoreValueInterval", 5000 }, { "colorBomb", 5000 }, { "bomb", 2500 },
            { "striped", 1000 }, { "normalss", 100 }, { "mapType", 9 }, { "uploadScore", 200000 }, { "timeAdded", 5 }, { "prop", 1 }, { "doubleTime", 0 },
        };
    }
}
