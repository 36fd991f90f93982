/*
 * On start, keeps this object active only if Server.GetBind(key) equals value.
 */
using UnityEngine;
using SylaRiaFramework;




public class ActiveChanger : MonoBehaviour {

	public string key;
	public string value;
	// Use this for initialization
	void Start () {
        gameObject.SetActive(SylaRiaFramework.Server.GetBind(key) == value);
	}
}
