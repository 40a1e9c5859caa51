/*
 * Loads every JSON text asset under the Resources "config" folder into a table keyed by asset
 * name. It then builds a per-item-type index from "typeCfg": each type gets its button list and,
 * per button type, the array from the config file its path ends in. GetData, GetTypeList,
 * GetLevelData and GetPlayCfg read the raw tables, while GetSubTypeList and GetItemArray read the
 * index. LoadAllCfg must run once before any getter, because a second call fails on duplicate
 * table keys.
 */
using System.Collections.Generic;
using UnityEngine;


using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Requests;
using Sfs2X.Core;
using Sfs2X.Util;
using Sfs2X.Entities.Data;
using Sfs2X.Logging;
using Sfs2X.Entities.Invitation;

using Newtonsoft.Json.Linq;

public class GameData
{
    /// <summary>
    /// Keys are asset names without extension, and the last segment of each "filepath" value must
    /// match one of them.
    /// </summary>
    Dictionary<string, JArray> m_CfgDic = new Dictionary<string, JArray>();
    /// <summary>
    /// JArray.Insert shifts later entries rather than filling a slot, so typeCfg must list item
    /// types 1, 2, 3… in ascending order. For example, [[]] plus type 1 gives [[], t1], then type 2
    /// gives [[], t1, t2]. A gap, such as type 3 with only two entries present, throws out of
    /// range.
    /// </summary>
    JArray m_AllItemsCfg = new JArray();
    public GameData()
    {
        
    }

    public void LoadAllCfg()
    {
        // Each asset must hold a JSON array, or JArray.Parse throws and loading stops there.
        TextAsset[] cfgAssets = Resources.LoadAll<TextAsset> ("config");
        for (int i = 0; i < cfgAssets.Length; i++)
        {
            JArray data = JArray.Parse (cfgAssets [i].ToString());
            m_CfgDic.Add (cfgAssets [i].name, data);
        }

        InitCfg ();
    }

    /*
     * 数据加工
     */
    void InitCfg()
    {
        // Placeholder at index 0, so real item types start at 1.
        m_AllItemsCfg.Add (new JArray ());
        JArray typeCfg = m_CfgDic ["typeCfg"];
        for (int i = 0; i < typeCfg.Count; i++)
        {
            string fileName = (string)typeCfg [i] ["filepath"];
            int itemType = (int)typeCfg [i] ["itemType"];

            // Keeps only the last path segment, e.g. "cfg/items/hat" becomes "hat", the key used
            // in the table.
            string[] sArray = fileName.Split ('/');
            fileName = sArray [sArray.Length - 1];
            JObject typeObj = new JObject ();
            JArray typeBtnCfg = m_CfgDic [fileName];

            JArray typeDataArray = JArray.Parse ("[]");

            for (int j = 0; j < typeBtnCfg.Count; j++)
            {
                JObject typeBtnData = (JObject)typeBtnCfg [j];
                string btnFilePath = (string)typeBtnData ["filepath"];

                if (!string.IsNullOrEmpty (btnFilePath))
                {
                    string[] sArray2 = btnFilePath.Split ('/');
                    btnFilePath = sArray2 [sArray2.Length - 1];
                    // The insert position comes from btnType, so buttons must be listed with
                    // btnType 0, 1, 2… in order. A btnType beyond the current count throws.
                    typeDataArray.Insert ((int)typeBtnData ["btnType"], m_CfgDic [btnFilePath]);
                }
                else {
                    
                    // An empty slot here, at sub index 0, is what GetItemArray later fills with
                    // the combined list of every other sub type.
                    typeDataArray.Insert ((int)typeBtnData ["btnType"], new JArray());
                }

            }

            typeObj.Add ("btnList", typeBtnCfg);
            typeObj.Add ("typeData", typeDataArray);

            // Relies on the same ascending order described on the index field.
            m_AllItemsCfg.Insert (itemType, typeObj);
        }

    }
    /*
    * 获取全部cfg
    */
    public JArray GetAllItemCfg()
    {
        return m_AllItemsCfg;
    }
    /*
     * 获取cfg
     */
    public JArray GetTypeList()
    {
        return m_CfgDic["typeCfg"];
    }
    /*
     * 获取子类型
     */
    public JArray GetSubTypeList(int itemType)
    {
        // Type 0 is treated as type 1, because slot 0 only holds the placeholder.
        if (itemType == 0)
        {
            itemType = 1;
        }
        // The null checks cover missing keys only. An itemType past the end of the index throws
        // instead of returning the empty array.
        if (m_AllItemsCfg [itemType] == null)
        {
            return JArray.Parse ("[]");
        }

        JArray itemData = (JArray)m_AllItemsCfg [itemType] ["btnList"];

        if (itemData == null)
        {
            return JArray.Parse ("[]");
        }

        return itemData;
    }
    /*
     * 根据子类型获取全部商品数据
     */
    public JArray GetItemArray(int itemType, int subIndex)
    {
        if (itemType == 0)
        {
            itemType = 1;
        }
        if (m_AllItemsCfg [itemType] == null)
        {
            return JArray.Parse ("[]");
        }
        JArray typeListData = (JArray)m_AllItemsCfg [itemType] ["typeData"];
        if (typeListData == null)
        {
            return JArray.Parse ("[]");
        }

        // A subIndex past the end of typeData throws, as JArray indexing does not return null for
        // out-of-range positions.
        JArray itemData = (JArray)typeListData [subIndex];

        if (itemData == null)
        {
            Debug.Log ("itemData == null  itemType = " + itemType + "  subIndex = "+subIndex+" "+ typeListData);

            itemData = JArray.Parse ("[]");
            return itemData;
        }

        // On first request for sub index 0 with an empty slot, the slot is filled in place with
        // every item from sub indexes 1 and up. Items lacking "itemType" are tagged on the source
        // objects themselves. E.g. typeData [[], [a, b], [c]] makes slot 0 [a, b, c], and later
        // calls return that cached list.
        if (subIndex == 0 && itemData.Count == 0)
        {
            //处理全部数据
            for (int i = 1; i < typeListData.Count; i++)
            {
                JArray itemData2 = (JArray)typeListData [i];
                foreach (JObject data in itemData2)
                {
                    if (data ["itemType"] == null)
                    {
                        data.Add ("itemType", itemType);
                    }

                    itemData.Add (data);
                }
            }

            m_AllItemsCfg [itemType] ["typeData"] [subIndex] = itemData;

        }

        return itemData;
    }

    /*
     * 获取cfg
     */
    public JArray GetData(string fileName)
    {
        return m_CfgDic[fileName];
    }

    /*
     * 根据难易程度获取配置
     */
    public JArray GetPlayCfg(int level)
    {
        // Random.Range with int bounds excludes the maximum, so level 1 picks config level 1 or 2,
        // level 2 picks 3 or 4, and level 3 picks 5, 6 or 7. Any other level is used as is.
        int cfgLevel = level;
        if (level == 1)
        {
            cfgLevel = Random.Range(1, 3);
        }
        else if (level == 2)
        {
            cfgLevel = Random.Range(3, 5);
        }
        else if (level == 3)
        {
            cfgLevel = Random.Range(5, 8);
        }

        JArray playCfg = JArray.Parse("[]");

        // The objects collected are the loaded config entries themselves, so the duration and
        // angle written below change the shared entries and are rerolled on every call.
        foreach (JObject data in m_CfgDic["playCfg"])
        {
            if ((int)data["level"] == cfgLevel)
            {
                playCfg.Add(data);
            }
        }

        for (int i = 0; i < playCfg.Count; i++)
        {
            string duration = (string)playCfg[i]["randuration"];
            if (!string.IsNullOrEmpty(duration) && duration.Contains(":"))
            {
                // A range "a:b" yields a float from a to b, e.g. "1.5:3" gives a duration between
                // 1.5 and 3. Values without ":" leave the existing field untouched.
                string[] temps = duration.Split(':');
                playCfg[i]["duration"] = Random.Range(float.Parse(temps[0]), float.Parse(temps[1]));
            }
            string ranangle = (string)playCfg[i]["ranangle"];
            if (!string.IsNullOrEmpty(ranangle) && ranangle.Contains(":"))
            {
                string[] temps = ranangle.Split(':');
                playCfg[i]["angle"] = Random.Range(float.Parse(temps[0]), float.Parse(temps[1]));
            }

        }

        return playCfg;
    }

    /*
    * 获取关卡配置
    */
    public JObject GetLevelData(int level)
    {
        // Returns the first entry whose level matches, or null when none does.
        foreach (JObject data in m_CfgDic["levelCfg"])
        {
            if ((int)data["level"] == level)
            {
                return data;
            }
        }
        return null;
    }
}
