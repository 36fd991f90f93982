/*
 * Keeps this debug tool active on start only when the is_debug lang value is "1".
 */
using UnityEngine;
using SylaRiaFramework;//App使よ


public class DebugTool : MonoBehaviour {
	// Use this for initialization
	void Start () {
        Debug.Log("Debug Tool is_debug:" + App.GetLang("is_debug"));
        gameObject.SetActive(App.GetLang("is_debug") == "1");
	}
}
