/*
 * Closes the current popup; a stored preference equal to 1 is set to 2 and triggers one
 * screenshot, so that happens once, and a running story is ended first.
 */
using UnityEngine;
using SylaRiaFramework;

/// <summary>
/// チュートリアルPopup.
/// </summary>
public class TutorialPopup : MonoBehaviour
{

	/// <summary>
	/// Raises the close event.
	/// </summary>
	public void OnClose ()
	{
		Debug.Log ("bt_close ");
		if (PlayerPrefs.HasKey ("looked_tutorial_share_popup_complete") && PlayerPrefs.GetInt ("looked_tutorial_share_popup_complete") == 1) {
			PlayerPrefs.SetInt ("looked_tutorial_share_popup_complete", 2);
            CaptureScreenShotManager.instance.CaptureScreenShot();
		}

        // ストーリー中の読了時はストーリーを終了する
		if (App.isStoryModeAnim) {
            StoryController.instance.StoryEnd();
		}

        Debug.Log ("閉じるよ");
        Destroy (App.nowPopupObj);
	}
}
