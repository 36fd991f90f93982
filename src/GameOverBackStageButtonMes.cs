/*
 * Each frame, inserts the floor the player would go back to into the back_floor_mes text and
 * expands %newline%.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SylaRiaFramework;

public class GameOverBackStageButtonMes : MonoBehaviour
{
	private Text uitext;

	// Use this for initialization
	void Start ()
	{

		uitext = GetComponent<Text> ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		BigInteger backFloor = App.floor;
		// Floors ending in 1 show themselves. Other floors show one lower, never below 1, so floor
		// 15 shows 14 and floor 0 shows 1.
		if (backFloor % 10 == 1) {
			uitext.text = string.Format (App.GetLang ("back_floor_mes"), backFloor).Replace ("%newline%", Environment.NewLine);

		} else {
			if (backFloor < 2) {
				backFloor = 2;
			}
			uitext.text = string.Format (App.GetLang ("back_floor_mes"), backFloor - 1).Replace ("%newline%", Environment.NewLine);
		}
	}
}
