using UnityEngine;
using SylaRiaFramework;

/// <summary>
/// A window icon's button: a click hands the icon to InputManager through App.uiEventTouchObj.
/// </summary>
public class UIEventTouch : MonoBehaviour
{
    public void OnClick()
    {
        App.uiEventTouchObj = gameObject;
    }
}
