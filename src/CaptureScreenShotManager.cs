/*
 * Keeps one persistent screenshot helper: the first instance is stored in instance and survives
 * scene loads, and later copies destroy themselves. CaptureScreenShot makes sure the Img folder
 * under persistent data exists, removes the previous src.png, then asks ScreenShotCamera for a
 * shot and, in its callback, opens the share popup.
 */
using UnityEngine;
using SylaRiaFramework;

public class CaptureScreenShotManager : MonoBehaviour {

    public static CaptureScreenShotManager instance;

	// Use this for initialization
	void Start () {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
	}

    const string temporaryScreenshotFilename = "src.png";
    public void CaptureScreenShot()
    {
        Debug.Log("CaptureScreenShot ()");
        if (!System.IO.Directory.Exists(Application.persistentDataPath + "/Img"))
        {
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/Img");
        }
        // File.Delete does nothing when the file is absent, so the first capture works.
        System.IO.File.Delete(Application.persistentDataPath + "/Img/" + temporaryScreenshotFilename);

        ScreenShotCamera.instance.ScreenShot((res)=>{
            Vector3 pos = Camera.main.transform.position;
        // Places the popup 320 left of and 480 above the main camera, just in front of it on z.
        Vector3 posTemp = new Vector3(pos.x - 320, pos.y + 480, -10.1f);
        GameObject Popup = Util.CreatePopup("Prefab/Popup/SharePopup", "SharePopup", null, false);

            if(Popup == null) {
                return;
            }

        Popup.transform.position = posTemp;
        });
    }
}
