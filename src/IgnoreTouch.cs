/*
 * Returns false for every point, so raycasts pass through this graphic.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// タッチ無視用のフィルター.
/// </summary>
public class IgnoreTouch : ButtonNavi, ICanvasRaycastFilter {
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) {
        return false;
    }
}
