/*
 * Renders one history row from a server record: an optional exchange name, the time text, and the
 * signed change amount, which is colored by its sign.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;

/// <summary>
/// 兑换记录列表 
/// </summary>
public class ConvertListItem : MonoBehaviour {

    JObject m_data;

    public bool mIsInited = false;

    public void Init()
    {
        mIsInited = true;
    }

	public void UpdateData(JObject data)
    {
        m_data = data;

        // operParam holds an exchange id as text; when it is empty or missing, the name label is
        // hidden instead of filled.
        string operParam = (string)m_data["operParam"];
        if (!string.IsNullOrEmpty(operParam))
        {
            int id = int.Parse(operParam);
            JObject cfg = UIHelper.GetExchangeCfg(id);
            if (cfg != null)
            {
                // If the id has no config, the label still becomes visible but keeps whatever text
                // it had before.
                UIUtils.UpdateText(gameObject, "Text_name", (string)cfg["name1"]);
            }
            UIUtils.GetChildByName(gameObject, "Text_name").SetActive(true);
        } else
        {
            UIUtils.GetChildByName(gameObject, "Text_name").SetActive(false);
        }

        string coin = (string)m_data["changeNum"];
        UIUtils.UpdateText(gameObject, "Text_time", (string)m_data["time"]);
        Text score = UIUtils.GetUI<Text>(gameObject, "Text_score");
        score.text = coin;
        // The sign is found by any '-' in the text, so "-200" gets the red-pink color and "300"
        // gets the green color.
        bool isNeg = coin.IndexOf('-') != -1;
        if (isNeg)
        {
            score.color = new Color(1, 0 , (float)90 / 255);
        } else
        {
            score.color = new Color((float)75 / 255, (float)192 / 255, (float)43 / 255);
        }
    }

}
