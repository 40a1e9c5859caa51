/*
 * Fills the header row of the detail list with the prize name and image, the player's rank and
 * best score, round progress and round name. initItem only stores the data; the next Update does
 * the work once, moving the isInit flag from 1 to 2.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PribeZa.UI;
using Assets.Scripts.Game;
using Newtonsoft.Json.Linq;
using SuperScrollView;

public class GameDetail_Item1 : MonoBehaviour
{
    public Image icon;
    public Text lb_name;
    public Text lb_score;
    public Text lb_rank;
    public Text lb_progress;
    public Image progressbar;
    public Text lb_matchNumber;
    JObject lipstickCfg;
    int totalPlayingNum;
    int curPlayingNum;
    int score;
    int rank;
    int isInit = 0;
    JObject ItemData;

    public void initItem( JObject data )
    {
        ItemData = data;
        isInit = 1;
    }

    void Update()
    {
        if (isInit == 1)
        {
            isInit = 2;
            lipstickCfg = UIHelper.GetExchangeCfg((int)ItemData.GetValue("lipstickID"));
            // When no exchange config matches the lipstickID, the row stays unfilled and is not
            // retried, since isInit is already 2.
            if (lipstickCfg == null) return;
            totalPlayingNum = (int)ItemData.GetValue("totalPlayingNum");
            curPlayingNum = (int)ItemData.GetValue("curPlayingNum");
            lb_name.text = (string)lipstickCfg["name2"];

            // A ranking of 0 or above 1000 shows the unranked text instead of a number.
            if ((int)ItemData.GetValue("myRanking") == 0 || (int)ItemData.GetValue("myRanking") > 1000)
                lb_rank.text = "未上榜";
            else 
                lb_rank.text = (string)ItemData.GetValue("myRanking");

            lb_score.text = (string)ItemData.GetValue("myHighest");
            if ((int)ItemData.GetValue("myHighest") == 0)
                lb_score.text = "暂无得分";

            lb_progress.text = string.Format("比赛进度: {0}/{1}", curPlayingNum, totalPlayingNum);
            // e.g. 30 of 120 played fills a quarter of the bar.
            progressbar.fillAmount = (float)curPlayingNum / totalPlayingNum;

            lb_matchNumber.text = "期号:" + (string)ItemData.GetValue("periodName");
            icon.sprite = Resources.Load((string)lipstickCfg["img_desc"], typeof(Sprite)) as Sprite; 
        }
    }
}
