/*
 * On start, removes this button unless AD_NoahManager's open wall check is true.
 */
using UnityEngine;
using SylaRiaFramework;

public class FreeButtonDouble : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
		if(!AD_NoahManager.instance.IsOpenWallCheck())  
		{
            Destroy(gameObject);
		}
        

    }
}
