/*
 * Item provider for a LoopListView2 that allows at most 100 rows and picks a prefab by position.
 * Row 0 uses item_prefab1, row 1 uses item_prefab2, and every later row uses item_prefab3.
 */
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

public class MatchLobby : MonoBehaviour
{
    public LoopListView2 mLoopListView;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    void Awake()
    {
     
    }
    /// <summary>
    /// Indexes of 100 or more get no item, whatever count the view holds.
    /// </summary>
    LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
    {
        if (index < 0 || index >= 100)
        {
            return null;
        }

        LoopListViewItem2 item = null;
        if (index == 0)
        {
            item = listView.NewListViewItem("item_prefab1");
        }
        else if (index == 1)
        {
            item = listView.NewListViewItem("item_prefab2");
        }
        else
        {
            item = listView.NewListViewItem("item_prefab3");
        }
        return item;
    }
}
