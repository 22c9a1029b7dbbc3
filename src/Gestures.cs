using UnityEngine;

/// <summary>
/// Multi-touch gestures: while two or more touches are down, taps on pieces are ignored.
/// </summary>
public class Gestures
{
    private static bool enabled;

    public static bool inGesture
    {
        get { return enabled && Input.touchCount >= 2; }
    }

    public static void Enable(bool flag)
    {
        enabled = flag;
    }
}
