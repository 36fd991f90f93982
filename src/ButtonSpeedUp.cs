/*
 * Toggles the game clock between normal and five-times speed on each click, swapping the label so
 * it names what the next click will do.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// スピードアップボタン.
/// </summary>
public class ButtonSpeedUp : MonoBehaviour {

	private Button uibutton;
	private Text uitext;
    public bool isSpeedUp;

	// Use this for initialization
	void Start () {
		uibutton = GetComponent<Button> ();
		GameObject childTextObj = this.transform.FindDeep ("Text").gameObject;
		uitext = childTextObj.GetComponent<Text> ();

		uitext.text = "SpeedUp!";
		isSpeedUp = false;
	}

	/// <summary>
	/// スピードアップボタンを押下した場合の処理
	/// </summary>
	public void OnClick (){

		if (isSpeedUp) {
			Time.timeScale = 1.0f;
			isSpeedUp = false;
			uitext.text = "SpeedUp!";
		} else
        {
            // Time.timeScale scales Time.deltaTime, so timers driven by it run five times faster.
            Time.timeScale = 5.0f;
            isSpeedUp = true;
            uitext.text = "SpeedReset";
		} 
    }
}
