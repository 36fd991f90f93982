using UnityEngine;
using System.Collections;//System.Collections を使用するのに必要
using SylaRiaFramework;

public class ProdCounter : MonoBehaviour {

	private TextMesh tm;

	// Use this for initialization
	void Start () {
		tm = GetComponent<TextMesh> ();
	}
	
	// Update is called once per frame
	void Update () {
		// Not refreshed while the loading animation is playing.
		if (App.isLoadingAnim) {
			return;
		}
		tm.text = string.Format ("{0:N}", BigDecimal.DecimalToString(App.prod));
	}
}
