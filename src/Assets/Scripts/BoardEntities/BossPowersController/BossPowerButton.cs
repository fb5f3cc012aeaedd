/*
 * Shows a boss power slot and switches its image to the empty sprite once the power is used.
 */
using UnityEngine.UI;
using UnityEngine;

public class BossPowerButton : MonoBehaviour
{
    public Image powerImage;
    public Sprite emptySprite;
    public Sprite powerSprite;

    public void usePower()
    {
        powerImage.sprite = emptySprite;
    }
}
