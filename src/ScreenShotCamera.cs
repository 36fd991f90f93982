/*
 * Singleton camera that letterboxes its viewport to the 640x960 game aspect and, on request, saves
 * the next rendered frame as a PNG. ScreenShot only sets a flag and stores the callback.
 * OnPostRender then reads the screen, writes persistentDataPath/Img/src.png and calls the callback
 * with true. Awake also publishes resolutionScale for other code.
 */
using UnityEngine;
using System;
using System.IO;

public class ScreenShotCamera : MonoBehaviour
{

    public static ScreenShotCamera instance;

    int fixWidth;
    int fixHeight;
    bool portrait = true;   // 縦なら true 横なら　false
    
    // スクリーンショット用
    RenderTexture render_tex;

    // カメラのアスペクト比を変更する

    static public float gameScreenWidth = 640.0f;
    static public float gameScreenHeight = 960.0f;

    /// <summary>
    /// Stays -1 until Awake computes it through calc_aspect.
    /// </summary>
    public static float resolutionScale = -1;

    Camera fixedCamera;

    bool isSS = false;

    Action<bool> m_callback;
    public void ScreenShot(Action<bool> callback)
    {
        isSS = true;
        m_callback = callback;
    }

    void Awake()
    {


        if (instance != null)
        {
            Destroy(gameObject);
            return;

        }

        instance = this;
        DontDestroyOnLoad(gameObject);

        // 固定したいサイズ設定
        fixWidth = Screen.width;
        fixHeight = Screen.height;

        // In portrait mode the screen width and height are swapped before being passed to
        // calc_aspect.
        int fixOriginWidth = portrait ? fixHeight : fixWidth;
        int fixOriginHeight = portrait ? fixWidth : fixHeight;
        fixedCamera = GetComponent<Camera>();

        // 計算メソッド呼び出し
        fixedCamera.rect = calc_aspect(fixOriginWidth, fixOriginHeight, out resolutionScale);
    }

    // 画面を親から渡された大きさまで拡大縮小するメソッド
    Rect calc_aspect(float width, float height, out float res_scale)
    {
        float orgViewAspect = gameScreenWidth / gameScreenHeight;
        float viewAspect = (float)Screen.width / (float)Screen.height;
        // Example: the game aspect is 640/960 = 0.667, and a 1080x1920 screen gives 0.5625, so
        // viewRate is 0.844. That is below 1, so bars go above and below: y = 0.078 and height =
        // 0.844.
        float viewRate = viewAspect / orgViewAspect;

        Rect rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);

        if (1.0f > viewRate)
        {
            rect.x = 0;
            rect.width = 1.0f;
            rect.y = (1.0f - viewRate) / 2;
            rect.height = viewRate;

            res_scale = Screen.width / width;

        }
        else
        {
            // A wider screen inverts the rate and centres the viewport horizontally, with bars at
            // the sides.
            viewRate = 1 / viewRate;
            rect.x = (1.0f - viewRate) / 2.0f;
            rect.width = viewRate;
            rect.y = 0;
            rect.height = 1.0f;

            res_scale = Screen.height / height;
        }

        return rect;
    }

    void OnPostRender()
    {
        // The flag is cleared before capturing, so one ScreenShot call produces one file.
        if (!isSS) return;

        isSS = false;

        Texture2D tex;
        tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0,0, Screen.width, Screen.height),0,0);
        tex.Apply();

        // PNGにしてファイルに保存
        byte[] pngBin = tex.EncodeToPNG();
        // The texture is destroyed once it has been encoded to PNG.
        Destroy(tex);

        File.WriteAllBytes(Application.persistentDataPath + "/Img/src.png", pngBin);

        m_callback(true);
    }

}
