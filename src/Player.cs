/*
 * Player record that is itself a JObject. UpdateData and UpdateDataByKey remove and then re-add
 * each key, so new keys are added and existing ones overwritten. happyGameData is a separate field
 * created on first request, not a property of the object, so it is not part of its JSON.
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



/*
 * 玩家数据，作为本地存储文件
 */
public class Player : JObject
{

    private JObject happyGameData;
    public Player()
    {
        
    }
   
    public void UpdateData(JObject jo)
    {
        foreach (KeyValuePair<string, JToken> jd in jo) 
        {
            // Removing first is needed because JObject.Add throws on an existing key.
            base.Remove (jd.Key);
            base.Add (jd.Key, jd.Value);
        }
    }

    //更新包一级数据
    public void UpdateDataByKey(string key, JToken data)
    {
        base.Remove(key);
        base.Add(key, data);
    }

    public JObject getHappyGameData() 
    {
        if (happyGameData==null) 
        {
            happyGameData = new JObject();
        }
        return happyGameData;
    }
   
}
