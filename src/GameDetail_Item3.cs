/*
 * Fills one current-ranking row with nickname, score, rank and head image, deferred to the first
 * Update after initItem as in the header row.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PribeZa.UI;
using Assets.Scripts.Game;
using Newtonsoft.Json.Linq;
using SuperScrollView;

public class GameDetail_Item3 : MonoBehaviour
{
    public GameObject node_head;
    public Text lb_name;
    public Text lb_rank;
    public Text lb_score;
    public Image rankIcon;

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
            // A default head sprite is set first and then replaced by the image loaded from
            // headUrl.
            node_head.GetComponent<Image>().sprite = Resources.Load("Textrues/common/defalut_icon",typeof(Sprite)) as Sprite;
            lb_name.text = (string)ItemData.GetValue("nick");
            lb_score.text = (string)ItemData.GetValue("score");

            int rank = (int)ItemData.GetValue("ranking");
            lb_rank.text = rank.ToString();

            string headUrl = (string)ItemData.GetValue("headImage");
            Global.mAsyncImgLoader.SetAsyncImage(headUrl, node_head.GetComponent<Image>());

           Debug.Log("lb_rank.text==" + lb_rank.text);
            Debug.Log("Textures/happyEliminate/king"+ rank);
                // Hidden first so a row that previously showed a top-three icon does not keep it.
                rankIcon.gameObject.SetActive(false);
            
            // Ranks up to 3 replace the number with an icon; rank 2 loads
            // Textures/happyEliminate/UI/king2.
            if (rank <=3)
            {
                lb_rank.text = "";
                rankIcon.sprite = Resources.Load("Textures/happyEliminate/UI/king" + rank, typeof(Sprite)) as Sprite;
                rankIcon.gameObject.SetActive(true);
            }  
        }
    }
}
