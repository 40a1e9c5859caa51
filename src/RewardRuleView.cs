/*
 * Rule popup that expects m_data to be an int award and shows 20% and 30% of it, rounded down, as
 * points. For example, 250 gives 50 and 75.
 */
using UnityEngine;
using UnityEngine.UI;
using PribeZa.UI;
using Newtonsoft.Json.Linq;

public class RewardRuleView:TTUIPage
{
    public RewardRuleView():base(UIType.PopUp,UIMode.DoNothing,UICollider.None)
    {
        uiPath = "Prefabs/Main/Panel_RewardRule";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);

        UIUtils.AddBtnCallback(gameObject, "Button_Close", GoBack);
    }

    public override void OnEnter()
    {
        base.OnEnter();

        // m_data must be a boxed int, or the cast throws.
        int award = (int)m_data;
        UIUtils.UpdateText(gameObject, "Text_des1", Mathf.Floor(award * 0.2f) + "积分");
        UIUtils.UpdateText(gameObject, "Text_des2", Mathf.Floor(award * 0.3f) + "积分");
    }
}
