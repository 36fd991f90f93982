/*
 * On start, picks a random character index below 20. It stores in App.sharePath a name built from
 * that character and a class 1–3, set by its count against the two evolution thresholds. It then
 * loads a StreamingAssets PNG through WWW into this SpriteRenderer.
 */
using UnityEngine;
using System.Collections;
using SylaRiaFramework;

public class GameOverPopupBG : MonoBehaviour
{
	private SpriteRenderer sr;

	void Start ()
	{
		sr = GetComponent<SpriteRenderer> ();

		int disp = Random.Range (0, App.charaClassNum) % 20;
		BigInteger num = App.charaNum [disp];
		int popupclass;
		if (num >= App.charaEvoNumV2) {
			popupclass = 3;
		} else if (num >= App.charaEvoNumV1) {
			popupclass = 2;
		} else {
			popupclass = 1;
		}
		// The class is padded to two digits, giving "clear_" + name + "02" for class 2.
		App.sharePath = string.Format ("clear_{0}{1:D2}", App.charaName [disp], popupclass);

		Debug.Log (Application.streamingAssetsPath + "/Image/clear_popup/clear_banbi01.png");
		
		StartCoroutine (Init ());
	}

	IEnumerator Init ()
	{
		
		string path = Application.streamingAssetsPath + "/Image/clear_popup/clear_banbi01.png";
		using (WWW www = new WWW (path)) {
			yield return www;
			if (www.error != null) {
				Debug.Log (www.error);
				yield break;
			}
			sr.sprite = Util.ImageToSprite (www.bytes, Util.center);
		}
		
	}
	
}
