// Stand-in for the game's server: the starting data of the in-memory server.
using System.Collections.Generic;

namespace GameServer
{
    public class Settings
    {
        public int Coins = 1000, Free = 1, Score = 500, MinuteCards = 1, MinuteCardSeconds = 600;
        public bool WeekCard = false; // new players get a week card with today's reward pending
        public int WeekCardDays = 7, WeekCardCoins = 100;
        public bool Agent = false;
        public int Money = 0;                 // agent balance, thousandths of a yuan
        public int PhoneRewardCoin = 200, BindFree = 1, BindMoney = 1000;
        public string SignConfig = "10,20,30,40,50,60,100";
        public string ReliveConfig = "50,100,200";
        public int[] LevelScore = { 0, 10, 30 };  // score for failing at level 1, 2, 3
        public int DefaultCost = 300, DetailPictures = 2;
        public Dictionary<int, int> Costs = new Dictionary<int, int> { { 10001, 300 }, { 10002, 500 }, { 10003, 1000 }, { 10004, 2000 } };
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
    }
}
