/*
 * Copies mainCamera's position onto this object every frame, keeping the sub camera aligned; does
 * nothing while mainCamera is unassigned.
 */
using UnityEngine;
using SylaRiaFramework;

//サブカメラ
public class SubCameraController : MonoBehaviour
{

    //メインカメラ
    public GameObject mainCamera;

    void Start()
    {
    }

    void Update()
    {

        if (mainCamera == null) return;

        transform.position = mainCamera.transform.position;


    }

}
