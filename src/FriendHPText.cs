/*
 * Every 0.2 seconds, shows the friend's HP as "current/max", with each value formatted through
 * BigInteger.ToUnitString(10).
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using SylaRiaFramework;

public class FriendHPText : MonoBehaviour
{
	private Text uitext;

	// Use this for initialization
	void Start ()
	{
		uitext = GetComponent<Text> ();
		StartCoroutine (IUpdate ());
	}

	private IEnumerator IUpdate ()
	{
		while (true) {

			uitext.text = ((BigInteger)App.friendHP).ToUnitString (10) + "/" + ((BigInteger)App.FriendMAXHP).ToUnitString (10);
			yield return new WaitForSeconds (0.2f);
		}
	}
	
}
