using UnityEngine;
using SylaRiaFramework;

/// <summary>
/// ボスポップアップメッセージ.
/// </summary>
public class BossPopupMes : MonoBehaviour {

	private TextMesh uText;
	// Use this for initialization
	void Start () {
		uText = GetComponent<TextMesh>();
        // The message key is built from the selected popup character ID.
        uText.text = App.Rep(App.GetLang("boss_popup_mes_" + App.selectPopupCharaID));
	}
}
