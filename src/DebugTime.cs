/*
 * Debug panel for TimeManager timings. Every 60th frame it walks timedata, creates one row per new
 * key from a prefab under this transform, caches it in dicObj, and fills in the key, the value and
 * the call count from dicCnt. Update's own work is timed under the "DebugTime" key.
 */
using UnityEngine;
using System.Collections.Generic;
using SylaRiaFramework;
using UnityEngine.UI;

public class DebugTime : MonoBehaviour {
    Dictionary<string,GameObject> dicObj;
    int cnt;
    void Init()
    {
        if (TimeManager.instance == null)
        {
            return;
        }
        if (dicObj == null)
        {
            dicObj = new Dictionary<string, GameObject>();
        }
    }
	// Update is called once per frame
	void Update () {
        TimeManager.instance.CheckStart("DebugTime");
        Init();
        cnt++;
        if (cnt % 60 == 0)
        {
            for (int i = 0; i < TimeManager.instance.timedata.Length; i++)
            {
                string key = TimeManager.instance.timedata[i].key;
                // Each key gets a row once, named after the index where it first appeared; later
                // passes reuse it.
                if (!dicObj.ContainsKey(key))
                {
                    dicObj.Add(key, SylaRiaFramework.Util.CreateGameObject("Prefab/Debug/DebugTimeRow", "DebugTimeRow" + i,transform));
                }
                Text tk = dicObj[key].FindDeep("TextKey", false).GetComponent<Text>();
                Text tv = dicObj[key].FindDeep("TextValue", false).GetComponent<Text>();   
                Text tc = dicObj[key].FindDeep("TextCnt", false).GetComponent<Text>();   

                tk.text = key;
                // Shown with five decimals.
                tv.text = TimeManager.instance.timedata[i].value.ToString("0.00000");
                tc.text = "" + TimeManager.instance.dicCnt[key];
            }
        }
        TimeManager.instance.CheckStop("DebugTime");
	}
}
