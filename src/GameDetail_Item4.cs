/*
 * Fills one past-winner row with the winner's nickname, best score, round name, award time and
 * head image, once on the first Update after initItem.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PribeZa.UI;
using Assets.Scripts.Game;
using Newtonsoft.Json.Linq;
using SuperScrollView;

public class GameDetail_Item4 : MonoBehaviour
{
    public GameObject node_head;
    public Text lb_name;
    public Text lb_periodId;
    public Text lb_score;
    public Text lb_time;

    JObject ItemData;
    int isInit = 0;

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
            node_head.GetComponent<Image>().sprite = Resources.Load("Textrues/common/defalut_icon", typeof(Sprite)) as Sprite;
            lb_name.text = "获奖用户: " + (string)ItemData.GetValue("winnerNick");
            lb_score.text = "最高得分: " + (string)ItemData.GetValue("winnerScore");
            lb_periodId.text = (string)ItemData.GetValue("periodName") + "期";

            // endTime gets a fixed 28800 added before UIUtils.FormatTime turns it into the shown
            // award time.
            int awardTime = (int)ItemData.GetValue("endTime") + 28800;
            lb_time.text = "颁奖时间: " + UIUtils.FormatTime(awardTime, null);

            string headUrl = (string)ItemData.GetValue("winnerHeadImage");
            // The default sprite set above stays until the winner's head image is loaded.
            Global.mAsyncImgLoader.SetAsyncImage(headUrl, node_head.GetComponent<Image>());
        }
    }
}
