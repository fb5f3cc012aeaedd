/*
 * Rolls the main camera by a DOTween punch of power degrees for 0.3 s, if one exists.
 */
using DG.Tweening;
using UnityEngine;

public static class ScreenShake
{
    private const float SHAKE_DURATION = 0.3f;

    public static void camShake(float power)
    {
        if (Camera.main != null)
        {
            Camera.main.transform.DOPunchRotation(Vector3.forward * power, SHAKE_DURATION);
        }
    }
}
