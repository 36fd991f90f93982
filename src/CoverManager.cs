using UnityEngine;

/// <summary>
/// カバー管理.
/// </summary>
public class CoverManager : MonoBehaviour
{

    //シングルトン
    public static CoverManager instance = null;

    // カメラ
    public GameObject cam;
    // スプライトレンダラー
    public SpriteRenderer sr;

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start ()
	{
		// シングルトン処理
		//　既にあったら潰される。
		if (instance != null) {
            Destroy (gameObject);
			return;
		} else {
			// 生成
			instance = this;
			// Drawn at sorting order 9999 so the cover sits above other sprites.
			sr = GetComponent<SpriteRenderer> ();
			sr.sortingOrder = 9999;
			// Kept across scene loads, so later duplicates destroy themselves.
			DontDestroyOnLoad (gameObject);
		}
	}
	/// <summary>
	/// Late update.
	/// カメラにカバー位置修正
	/// </summary>
	void LateUpdate(){
		if (cam == null) {
            // The camera is looked up again whenever the reference is lost, such as after a scene
            // change.
            cam = GameObject.FindGameObjectWithTag ("MainCamera");
		}
		if (cam != null) {
			// Follows the camera each frame, offset 0.5 along z.
			transform.position = cam.transform.position + new Vector3 (0.0f, 0.0f, 0.5f);
		}
	}
}
