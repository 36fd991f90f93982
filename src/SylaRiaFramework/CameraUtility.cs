using UnityEngine;

namespace SylaRiaFramework
{
    /// <summary>
    /// Moves the main camera between the scene objects (one screen each, the object at its top-left
    /// corner) and back.
    /// </summary>
    public class CameraUtility
    {
        public static CameraUtility instance = new CameraUtility();

        public static float gameScreenWidth = 640f;
        public static float gameScreenHeight = 960f;

        // the scene before the current one, for BackTrans
        private string backScene;

        public void SceneTrans(string name)
        {
            if (App.sceneName != name)
            {
                backScene = App.sceneName;
            }

            App.sceneName = name;
            var cam = Camera.main.transform;
            var pos = GameObject.Find(name).transform.position;
            cam.position = new Vector3(pos.x + gameScreenWidth / 2, pos.y - gameScreenHeight / 2, cam.position.z);
        }

        public void BackTrans()
        {
            SceneTrans(backScene);
        }
    }
}
