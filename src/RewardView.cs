/*
 * Reward popup that shows the "coins" amount from its JObject data in large orange text. It can
 * replace the background with the sprite at "imgPath". Closing it goes back and broadcasts
 * "NextTips", so the main hall's tip chain moves on.
 */
using UnityEngine;
using UnityEngine.UI;
using PribeZa.UI;
using Newtonsoft.Json.Linq;

public class RewardView:TTUIPage
{
    public RewardView():base(UIType.PopUp,UIMode.DoNothing,UICollider.None)
    {
        uiPath = "Prefabs/Main/Panel_Reward";
    }

    public override void Awake(GameObject go)
    {
        UIUtils.AddBtnCallback(gameObject, "Button_close", OnCloseUI);
    }

    public override void OnEnter()
    {
        base.OnEnter();

        JObject data = (JObject)m_data;

        Text goldTxt = UIUtils.GetUI<Text>(gameObject, "Text_gold");

        // data must contain "coins" readable as an int, or this line throws.
        goldTxt.text = string.Format("<size=72><color=#FF9C00>+{0}</color></size>金币", data["coins"].Value<int>());

        // 为了适应其他类型的数据 加入图片地址
        JToken hasImgPath = false;
        // TryGetValue's bool result overwrites the token it filled through out, so hasImgPath ends
        // up holding true or false, and Value<bool>() reads that flag.
        hasImgPath = data.TryGetValue("imgPath", out hasImgPath);
        if (hasImgPath.Value<bool>())
        {
            string imgpath = (string)data["imgPath"];

            Image bgImage = UIUtils.GetUI<Image>(gameObject, "Image_bg");
            bgImage.sprite = Resources.Load(imgpath, typeof(Sprite)) as Sprite;
        }
    }

    private void OnCloseUI()
    {
        GoBack();
        // Broadcast after GoBack, so the next tip opens once this popup has closed.
        EventKit.Broadcast("NextTips");
    }
}
