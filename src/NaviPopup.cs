/*
 * Help popup that loads its button and background sprites from a tutorial folder chosen by
 * App.LANGUAGE_ROOT with "la_" removed. The second button is hidden when the "admode_wall" server
 * binding is "0". The click handlers only record the chosen explanation in App.naviID, and OnClose
 * destroys the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SylaRiaFramework;

/**
 * 説明ポップアップ
 */
public class NaviPopup : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        Image image;
        GameObject obj;
        obj = transform.FindDeep("Button_1");
        image = obj.GetComponent<Image>();
        image.sprite = Resources.Load<Sprite>("Image/tutorial/tutorial_popup_" + App.LANGUAGE_ROOT.Replace("la_", "") + "/bt_tutorial1");

        obj = transform.FindDeep("Button_2");
        // Any value other than "0" keeps the second button and gives it its sprite.
        if (Server.GetBind("admode_wall") == "0")
        {
            obj.SetActive(false);

        }
        else
        {
            image = obj.GetComponent<Image>();
            image.sprite = Resources.Load<Sprite>("Image/tutorial/tutorial_popup_" + App.LANGUAGE_ROOT.Replace("la_", "") + "/bt_tutorial2");

        }
        obj = transform.FindDeep("bg_popup");

        SpriteRenderer sr = obj.GetComponent<SpriteRenderer>();
        sr.sprite = Resources.Load<Sprite>("Image/tutorial/tutorial_popup_" + App.LANGUAGE_ROOT.Replace("la_", "") + "/re_explain_popup01");


    }

    public void OnClickExplain01()
    {
        // Only sets the shared id; other code reads App.naviID to act on it.
        App.naviID = 1;

    }
    public void OnClickExplain02()
    {
        App.naviID = 2;

    }

    public void OnClose()
    {
        //オブジェクトの破棄
        Destroy(gameObject);
    }
}
