using UnityEngine;

public enum EasingType
{
    Cubic, Quintic
}

/// <summary>
/// Easing curves for the camera moves.
/// </summary>
public static class Easing
{
    /// <summary>
    /// 1 - (1 - t)^3 for Cubic, 1 - (1 - t)^5 for Quintic.
    /// </summary>
    public static float EaseOut(float t, EasingType type)
    {
        switch (type)
        {
            case EasingType.Cubic:
                return 1 - Mathf.Pow(1 - t, 3);

            default:
                return 1 - Mathf.Pow(1 - t, 5);
        }
    }
}
