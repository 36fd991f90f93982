/*
 * Each frame, fills continue_mes with the continue_cost text, the current floor and User.chip,
 * expanding %newline%.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SylaRiaFramework;

public class GameOverContinueStageButtonMes : MonoBehaviour
{
	private Text uitext;

	// Use this for initialization
	void Start ()
	{

		uitext = GetComponent<Text> ();

		// On floors 1, 11, 21 and so on, the grandparent object is hidden at start.
		if (App.floor % 10 == 1) {
			transform.parent.parent.gameObject.SetActive (false);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		uitext.text = 
			string.Format (App.GetLang ("continue_mes"),
			                App.GetLang ("continue_cost"), 
			                App.floor,
			                User.chip)
			                .Replace ("%newline%", Environment.NewLine);

	}
}
