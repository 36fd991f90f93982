using UnityEngine;
using System.Collections;//System.Collections を使用するのに必要
using SylaRiaFramework;

public class SpeedCounter : MonoBehaviour {
	
	private TextMesh tm;
	
	// Use this for initialization
	void Start () {
		tm = GetComponent<TextMesh> ();
	}
	
	// Update is called once per frame
	void Update () {
		if (App.isLoadingAnim) {
			return;
		}

		// The boost multiplier is appended, with 2 decimals, only when it is above 1.
		if (App.prodBoostSpeed > 1) {
			tm.text = string.Format (App.GetLang ("speedmeter_boost"), BigDecimal.DecimalToString (App.prodSpeed), App.prodBoostSpeed.ToFloatString (2));
		} else {
			tm.text = string.Format (App.GetLang ("speedmeter"), BigDecimal.DecimalToString (App.prodSpeed));
		}
	}
}
