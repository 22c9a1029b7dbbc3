using UnityEngine;

public class Utils
{
    /// <summary>
    /// The screen point of a world position, seen by the main camera.
    /// </summary>
    public static Vector2 WorldToCanvasPosition(Vector3 world)
    {
        return Camera.main.WorldToScreenPoint(world);
    }
}
