using UnityEngine;
using UnityEngine.UI;
using SylaRiaFramework;

/// <summary>
/// Shows a damage number (a DamageDispNum) at a world position.
/// </summary>
public class DamageDisp : MonoBehaviour
{
    public static DamageDisp instance;

    void Awake()
    {
        instance = this;
    }

    public void Init(string text, Vector3 position)
    {
        var obj = Util.CreateGameObject("Prefab/Effect/DamageDispNum", "DamageDispNum");
        obj.transform.position = position;
        obj.GetComponent<Text>().text = text;
    }
}
