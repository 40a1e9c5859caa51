/*
 * Shows a popup form for a shipping address that is kept as one JSON string under the PlayerPrefs
 * key "playerAddress". Awake wires the buttons, finds the four input fields and fills them from
 * the saved JSON when that key exists. SaveAddress checks the fields, overwrites the saved string
 * and broadcasts "updateAdress" so pages showing the address can refresh, then closes. Awake must
 * run before SaveAddress, because it assigns the fields that SaveAddress reads.
 */
using Newtonsoft.Json.Linq;
using PribeZa.UI;
using UnityEngine;
using UnityEngine.UI;

public class AddressView : TTUIPage
{
    InputField m_nameInPut ;
    InputField m_phoneInPut;
    InputField m_cityInPut;
    InputField m_detailInPut;
    public AddressView() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        // uiPath names the prefab resource this page is built from.
        uiPath = "Prefabs/Player/Panel_Address";
    }

    public override void Awake(GameObject go)
    {
        UIUtils.AddBtnCallback(gameObject, "Button_Close", GoBack);

        m_nameInPut = UIUtils.GetUI<InputField>(go, "InputField_name");
        m_phoneInPut = UIUtils.GetUI<InputField>(go, "InputField_phone");
        m_cityInPut = UIUtils.GetUI<InputField>(go, "InputField_city");
        m_detailInPut = UIUtils.GetUI<InputField>(go, "InputField_detail");

        UIUtils.AddBtnCallback(gameObject, "Button_submit", SaveAddress);

        // Fields are prefilled only when an address was saved before; on first use they keep their
        // prefab text.
        if (PlayerPrefs.HasKey("playerAddress"))
        {
            JObject addressInfo = JObject.Parse(PlayerPrefs.GetString("playerAddress"));
            m_nameInPut.text = (string)addressInfo["name"];
            m_phoneInPut.text = (string)addressInfo["phone"];
            m_cityInPut.text = (string)addressInfo["city"];
            m_detailInPut.text = (string)addressInfo["detail"];
        }
    }


    private void SaveAddress()
    {
        // Only the first empty field in the order name, phone, city, detail gets a toast. The
        // check is an exact comparison with the empty string, so text made only of spaces passes.
        if (m_nameInPut.text==string.Empty)
        {
            Global.mToastMgr.CreatToast("名称不能为空！");
            return;
        }
        if (m_phoneInPut.text == string.Empty)
        {
            Global.mToastMgr.CreatToast("联系方式不能为空！");
            return;
        }
        if (m_cityInPut.text == string.Empty)
        {
            Global.mToastMgr.CreatToast("所在地区不能为空！");
            return;
        }
        if (m_detailInPut.text == string.Empty)
        {
            Global.mToastMgr.CreatToast("详细地址不能为空！");
            return;
        }
        // A fresh object is built on every save, so the stored string is replaced as a whole
        // rather than merged with the old one.
        JObject playerAddress = JObject.Parse("{}");
        playerAddress.Add("name", m_nameInPut.text);
        playerAddress.Add("phone", m_phoneInPut.text);
        playerAddress.Add("city", m_cityInPut.text);
        playerAddress.Add("detail", m_detailInPut.text);

        PlayerPrefs.SetString("playerAddress", playerAddress.ToString());
        // Save writes the preferences to disk now rather than waiting for the application to quit.
        PlayerPrefs.Save();

        Global.mToastMgr.CreatToast("地址保存成功！");

        // The broadcast comes before GoBack so listeners read the new value while this popup is
        // still closing.
        EventKit.Broadcast("updateAdress");
        GoBack();
    }

}
