using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// BGMチェンジャー.
/// </summary>
public class BGMChanger : MonoBehaviour {

	/// <summary>
	/// スライダー用変数定義
	/// </summary>
	Slider uislider;

	/// <summary>
	/// 初期化処理.
	/// </summary>
	void Init()
	{
		// Runs once; later calls return early.
		if (uislider != null) {
			return;
		}
		uislider = this.GetComponent<Slider>();
		// Starts from the saved volume so the first Update does not overwrite it.
		uislider.value = SoundManager.instance.volume.BGM;

	}
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () {

		Init ();
		// The slider value is pushed to the BGM volume every frame.
		SoundManager.instance.volume.BGM = uislider.value;
	}
}
