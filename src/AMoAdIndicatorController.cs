/*
 * A mouse-down on this object's collider hides the webview interstitial.
 */
using UnityEngine;
public class AMoAdIndicatorController : MonoBehaviour
{
    public void OnMouseDown()
    {
        AD_AMoAdManager.ins.HideWebviewInterstitial();
    }
}
