using UnityEngine;
using UnityEngine.SocialPlatforms;

using SylaRiaFramework;



using SylaRiaFramework.Sample;


/// <summary>
/// Start and Update are empty, so this component has no effect.
/// </summary>
public class ForceCustomUserData : MonoBehaviour {

	// Use this for initialization
	void Start () {
    }

    // Update is called once per frame
	void Update () {
	
	}


}
