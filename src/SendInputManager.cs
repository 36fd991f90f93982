/*
 * Button handler that forwards a click to the object named "InputManager" as a SendMessage call
 * named by method.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

//Button押下時にInputManagerのメソッドを実行する

public class SendInputManager : MonoBehaviour
{
    //  各種パラメータ

    public string method;
    public bool isParam;
    public string param=string.Empty;
    public int p;

    /// <summary>
    /// When isParam is false, no argument is sent; otherwise param is sent when it is non-empty,
    /// else the int p.
    /// </summary>
    public void OnClick()
    {
        GameObject manager = GameObject.Find("InputManager");

        if (!isParam)
        {
            manager.SendMessage(method);
        }
        else
        {
            if (param != string.Empty)
            {
                manager.SendMessage(method,param);
            }
            else
            {
                manager.SendMessage(method, p);
            }
        }
    }
}
