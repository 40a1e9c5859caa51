/*
 * Share-tip pop-up that shows the player's invite code and shares Image_capture through QQ or WX,
 * chosen by LoginType. Both close buttons play a 0.3-second fly-out and shrink on Image_share,
 * then close the pop-up by name. OnHide broadcasts NextTips on every hide.
 */
using System;
using DG.Tweening;
using PribeZa.UI;
using UnityEngine;
using UnityEngine.UI;

public class ShareTips : TTUIPage
{
    public ShareTips() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Share/Panel_ShareTips";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        UIUtils.AddBtnCallback(gameObject, "Button_All", OnCloseClicked);
        UIUtils.AddBtnCallback(gameObject, "Button_Close", OnCloseClicked);
        UIUtils.AddBtnCallback(gameObject, "Button_Share", DoShare);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void OnEnter()
    {
        base.OnEnter();
        UIUtils.UpdateText(gameObject, "Text_sharecode", (String)Global.mPlayer["inviteCode"]);
    }

    public override void OnHide()
    {
        // NextTips is broadcast before the base hide runs.
        EventKit.Broadcast("NextTips");
        base.OnHide();
    }

    private void DoShare()
    {
        if (UIUtils.TryGetValue<String>(Global.mPlayer, "LoginType").Equals("QQ"))
        {
            UIHelper.DoQQShareImg(UIUtils.GetChildByName(gameObject, "Image_capture"));
        }
        else
        {
            UIHelper.DoWXShareImg(UIUtils.GetChildByName(gameObject, "Image_capture"));
        }
    }


    private void OnCloseClicked()
    {
        float time = 0.3f;
        Image image_tips = UIUtils.GetUI<Image>(gameObject, "Image_share");
        Vector3 oldPos = image_tips.rectTransform.localPosition;
        // Targets a point 600 left and 100 down from the current position; from (0, 0) the image
        // ends at (-600, -100).
        Vector2 newPos = new Vector2(oldPos.x - 600, oldPos.y - 100);
        image_tips.rectTransform.DOLocalMove(newPos, time);
        // Subtracts 0.95 from each scale axis, so a scale of 1 ends at 0.05.
        image_tips.rectTransform.DOBlendableScaleBy(new Vector2(-0.95f, -0.95f), time);
        // Waits as long as the tweens last, so the pop-up closes only after the animation ends.
        TTUIRoot.Instance.StartCoroutine(DoCloseUI(time));

    }

    System.Collections.IEnumerator DoCloseUI(float t)
    {
        yield return new UnityEngine.WaitForSeconds(t);
        Global.mUIMgr.ClosePopUI(name);
    }

}
