using UnityEngine;

namespace SylaRiaFramework
{
    /// <summary>
    /// Opens prefabs as objects, popups and windows, and turns image bytes into sprites.
    /// A popup opens where its prefab lies (the home scene's view) unless the caller moves it.
    /// </summary>
    public class Util
    {
        public static Vector2 center = new Vector2(0.5f, 0.5f);

        // bytes of the textures made by ImageToSprite
        public static long texAmountSize;

        // null when the prefab is missing; under a parent it keeps its local position unless worldPositionStays
        public static GameObject CreateGameObject(string path, string name, Transform parent = null, bool worldPositionStays = false)
        {
            var prefab = Resources.Load<GameObject>(path);
            if (prefab == null)
            {
                return null;
            }

            var obj = Object.Instantiate(prefab);
            obj.name = name;
            if (parent != null)
            {
                obj.transform.SetParent(parent, worldPositionStays);
            }

            return obj;
        }

        public static GameObject CreatePopup(string path, string name, Transform parent = null, bool worldPositionStays = true)
        {
            var obj = CreateGameObject(path, name, parent, worldPositionStays);
            if (obj != null)
            {
                // one popup at a time, as with windows
                Object.Destroy(App.nowPopupObj);
                App.nowPopupObj = obj;
            }

            return obj;
        }

        // one window at a time: the new one replaces the open one
        public static GameObject CreateWindow(string path, string name, Transform parent = null, bool worldPositionStays = true)
        {
            Object.Destroy(App.nowWindowObj);

            var obj = CreateGameObject(path, name, parent, worldPositionStays);
            if (obj != null)
            {
                App.nowWindowObj = obj;
            }

            return obj;
        }

        public static Sprite ImageToSprite(byte[] bytes, Vector2 pivot)
        {
            var tex = new Texture2D(2, 2);
            tex.LoadImage(bytes);
            texAmountSize += tex.width * tex.height * 4;
            return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), pivot);
        }
    }
}
