/*
 * Builds a scrollable introduction once in Awake from the "introCfg" array in Global.mGameData.
 * For each entry, the presence of desc and sp chooses one of three template children. The chosen
 * template is cloned under Content and filled with the entry's text and image. Because the list is
 * built in Awake, later changes to the config are not shown.
 */
using Newtonsoft.Json.Linq;
using PribeZa.UI;
using UnityEngine;

public class IntroView : TTUIPage
{
    public IntroView() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/Player/Panel_Introduce";
    }

    public override void Awake(GameObject go)
    {
        UIUtils.AddBtnCallback(gameObject, "Button_Close", GoBack);
        InitData();
    }

    private void InitData()
    {
        GameObject go;
        var content = UIUtils.GetChildByName(gameObject, "Content");
        var titleTxt = UIUtils.GetChildByName(gameObject, "Instance1");
        // Instance1 is used for title-only entries, Instance2 for entries with an image and
        // Instance3 for entries with a description but no image.
        var imageTxt = UIUtils.GetChildByName(gameObject, "Instance2");
        var txt = UIUtils.GetChildByName(gameObject, "Instance3");

        JArray items = Global.mGameData.GetData("introCfg");

        for (int i = 0; i < items.Count; i++)
        {
            string title = (string)items[i]["title"];
            string desc = (string)items[i]["desc"];
            string sp = (string)items[i]["sp"];

            // The three conditions cannot overlap. An entry with sp but no desc matches none of
            // them and produces no row; for example, {title:"A", desc:"", sp:"x"} is skipped.
            if (string.IsNullOrEmpty(desc) && string.IsNullOrEmpty(sp))
            {
                go = GameObject.Instantiate(titleTxt);
                UIUtils.UpdateText(go, "Text_title", title);
                go.SetActive(true);
                go.transform.SetParent(content.transform);
                // The scale is reset after reparenting because SetParent keeps world scale by
                // default.
                go.transform.localScale = new Vector3(1, 1, 1);
            }
            if (!string.IsNullOrEmpty(desc) && string.IsNullOrEmpty(sp))
            {
                go = GameObject.Instantiate(txt);
                UIUtils.UpdateText(go, "Text_title", title);
                UIUtils.UpdateText(go, "Text_desc", desc);
                go.SetActive(true);
                go.transform.SetParent(content.transform);
                go.transform.localScale = new Vector3(1, 1, 1);
            }

            if (!string.IsNullOrEmpty(desc) && !string.IsNullOrEmpty(sp))
            {
                go = GameObject.Instantiate(imageTxt);
                UIUtils.UpdateText(go, "Text_title", title);
                UIUtils.UpdateText(go, "Text_desc", desc);
                UIUtils.UpdateImage(go, "Image", sp);
                go.SetActive(true);
                go.transform.SetParent(content.transform);
                go.transform.localScale = new Vector3(1, 1, 1);
            }
        }
    }

}
