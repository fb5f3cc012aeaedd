using UnityEngine;
using UnityEngine.UI;

public static class GUIUtils
{
    public static void changeSpriteKeepingProportions(Image image, Sprite sprite)
    {
        image.sprite = sprite;
        // Keeps the sprite's aspect inside the image rect instead of stretching it.
        image.preserveAspect = true;
    }

    public static void copyRectTransform(RectTransform from, RectTransform to)
    {
        to.anchorMin = from.anchorMin;
        to.anchorMax = from.anchorMax;
        to.pivot = from.pivot;
        to.anchoredPosition = from.anchoredPosition;
        to.sizeDelta = from.sizeDelta;
        to.localScale = from.localScale;
        to.localRotation = from.localRotation;
    }
}
