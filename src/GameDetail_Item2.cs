/*
 * Tab row that switches the detail list between the current ranking (0) and past winners (1).
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PribeZa.UI;
using Assets.Scripts.Game;
using Newtonsoft.Json.Linq;

public class GameDetail_Item2 : MonoBehaviour
{
    private int selectType;

    public Button btn_tab1;
    public Button btn_tab2;
    [SerializeField]
    private Text lb_nike;
    [SerializeField]
    private Text lb_rank;
    [SerializeField]
    private Text lb_score;

    public void tabClick( int ptype = 0)
    {
        selectType = ptype;

        // The selected tab's button is disabled, the score header is hidden for past winners, and
        // the choice is broadcast as happyGame_listType so GameDetailPop reloads the list.
        btn_tab1.interactable = (ptype==0 ? false : true);
        btn_tab2.interactable = (ptype ==1 ? false : true);

        lb_score.gameObject.SetActive(ptype == 0);

        if (ptype == 1) lb_rank.text = "期号";
        else lb_rank.text = "排名";

        EventKit.Broadcast<int>("happyGame_listType", selectType);       
    }
}
