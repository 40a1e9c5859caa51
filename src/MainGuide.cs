/*
 * Shows two guide panels one at a time. Each "Button_next" click advances the 1-based mGuideIndex.
 * Once the index passes the last panel, the page broadcasts "NextTips" and goes back, letting the
 * main hall's tip chain continue.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using PribeZa.UI;
public class MainGuide : TTUIPage
{
    private int mGuideIndex = 1;
    private List<GameObject> mGuideList = new List<GameObject>();

    public MainGuide() : base (UIType.PopUp, UIMode.DoNothing, UICollider.None){
        uiPath = "Prefabs/Main/Panel_MainGuide";
    }

    public override void Awake(GameObject go)
    {
        UIUtils.AddBtnCallback(gameObject, "Button_next", OnNextClick);
        mGuideList.Add(UIUtils.GetChildByName(gameObject, "Panel_guide1"));
        mGuideList.Add(UIUtils.GetChildByName(gameObject, "Panel_guide2"));

    }

    public override void OnEnter()
    {
        base.OnEnter();

        // The index is 1-based: panel i is shown when mGuideIndex equals i.
        mGuideIndex = 1;
        ShowGuide();
    }

    private void OnNextClick()
    {
        mGuideIndex++;
        ShowGuide();
    }

    private void ShowGuide()
    {
        // With two panels, index 3 gives 2 >= 2, so the guide ends instead of showing a panel.
        if (mGuideIndex - 1 >= mGuideList.Count)
        {
            EventKit.Broadcast("NextTips");
            GoBack();
            return;
        }

        // Only the panel at position mGuideIndex - 1 is active; every other panel is hidden.
        for (int i = 1; i < mGuideList.Count + 1; i++)
        {
            if (mGuideIndex == i)
            {
                mGuideList[i - 1].SetActive(true);
            }
            else
            {
                mGuideList[i - 1].SetActive(false);
            }
        }
    }
}
