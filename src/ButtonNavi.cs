/*
 * Clicking opens the navigation popup prefab as a parentless TutorialPopup object.
 */
using UnityEngine;


public class ButtonNavi : MonoBehaviour
{
    public void OnClick()
    {
        SylaRiaFramework.Util.CreateGameObject("Prefab/Popup/NaviPopup", "TutorialPopup", null);
    }
}
