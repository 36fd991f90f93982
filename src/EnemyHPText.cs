/*
 * Every 0.2 seconds, shows the enemy's HP as "current/max", with both values cast to BigInteger
 * and formatted with ToUnitString(10).
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using SylaRiaFramework;

public class EnemyHPText : MonoBehaviour
{
	private Text uitext;

	// Use this for initialization
	void Start ()
	{
		uitext = GetComponent<Text> ();
		uitext.text = string.Empty;
		StartCoroutine (IUpdate ());
	}

	private IEnumerator IUpdate ()
	{
		while (true) {
			uitext.text = ((BigInteger)App.enemyHP).ToUnitString (10) + "/" + ((BigInteger)App.EnemyMAXHP).ToUnitString (10);
			yield return new WaitForSeconds (0.2f);
		}
	}
	
}
