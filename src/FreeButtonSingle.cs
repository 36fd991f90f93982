/*
 * Removes this button on start when the open wall check is true.
 */
using UnityEngine;
using SylaRiaFramework;

public class FreeButtonSingle : MonoBehaviour {

    // Use this for initialization
    void Start()
    {
		if(AD_NoahManager.instance.IsOpenWallCheck())  
		{
			Destroy(gameObject);
		}
    }
}
