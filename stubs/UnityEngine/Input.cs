// Stand-in for the Unity engine: Input (fed by the host a frame at a time), Touch, Screen, Camera, Physics2D, BoxCollider2D.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static bool fedPressed, down, was;
        static Vector3 fedPos;
        static Touch[] fed = new Touch[0];

        public static Vector3 mousePosition { get; private set; }
        public static Touch[] touches { get; private set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static bool GetMouseButton(int button) => button == 0 && down;
        public static bool GetMouseButtonDown(int button) => button == 0 && down && !was;
        public static bool GetMouseButtonUp(int button) => button == 0 && !down && was;

        // The mouse state holds until fed again; touches count for the next frame only.
        public static void SetMouse(bool pressed, Vector3 screenPos) { fedPressed = pressed; fedPos = screenPos; }
        public static void SetTouches(params Touch[] touches) { fed = touches; }

        internal static void NextFrame()
        {
            was = down;
            down = fedPressed;
            mousePosition = fedPos;
            touches = fed;
            fed = new Touch[0];
            // Unity simulates the mouse with touches: the first touch moves it, a held touch presses it.
            if (touches.Length > 0)
            {
                mousePosition = touches[0].position;
                down = touches.Any(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled);
            }
        }

        internal static void Reset()
        {
            fedPressed = down = was = false;
            fedPos = mousePosition = Vector3.zero;
            fed = touches = new Touch[0];
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 640;
        public static int height { get; set; } = 960;
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public class Camera : Behaviour
    {
        public float nearClipPlane = 0.3f;
        public Rect rect = new Rect(0, 0, 1, 1);

        // The enabled camera on the first active object tagged MainCamera.
        public static Camera main => Engine.objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c is not null && c.enabled);

        // Half the screen height: one world unit is one pixel.
        public float orthographicSize => Screen.height / 2f;
        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
        public float aspect => pixelRect.width / pixelRect.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Rect r = pixelRect;
            float h = 2 * orthographicSize;
            Vector3 c = transform.position;
            return new Vector3(c.x + ((p.x - r.x) / r.width - 0.5f) * h * aspect, c.y + ((p.y - r.y) / r.height - 0.5f) * h, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Rect r = pixelRect;
            float h = 2 * orthographicSize;
            Vector3 c = transform.position;
            return new Vector3(r.x + ((w.x - c.x) / (h * aspect) + 0.5f) * r.width, r.y + ((w.y - c.y) / h + 0.5f) * r.height, w.z - c.z);
        }

        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), Vector3.forward);
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(100, 100);

        internal bool Contains(Vector2 pt)
        {
            Vector3 s = transform.lossyScale, c = transform.position;
            return Math.Abs(pt.x - c.x) <= Math.Abs(size.x * s.x) / 2 && Math.Abs(pt.y - c.y) <= Math.Abs(size.y * s.y) / 2;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider;
    }

    public static class Physics2D
    {
        // The box colliders that hold the origin (2D: the direction does not move it); of those the
        // nearest to the camera, smallest z, and on a tie the last created.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            BoxCollider2D best = null;
            float bz = 0;
            foreach (var b in Object.FindObjectsOfType<BoxCollider2D>())
            {
                float z = b.transform.position.z;
                if (b.enabled && b.Contains(origin) && (best is null || z <= bz)) { best = b; bz = z; }
            }
            return new RaycastHit2D { collider = best };
        }
    }
}
