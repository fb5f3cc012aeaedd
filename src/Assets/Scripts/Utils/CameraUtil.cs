using UnityEngine;

public static class CameraUtil
{
    private const float REFERENCE_RATIO = 16f / 9f;

    /// <summary>How much wider than the reference 16:9 the screen is.</summary>
    public static float RatioProportionToRefRatio()
    {
        // 1920x1080 gives 1; 2400x1080 gives 1.25.
        return Screen.width / (float)Screen.height / REFERENCE_RATIO;
    }
}
