/*
 * Shows an amount out of a total, marks completion in yellow, and can play a punch animation on
 * each update.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ProgressIndicatorCounter : MonoBehaviour 
{
    [SerializeField]
    private Image background;

    [SerializeField]
    private Text amountTxt;

    [SerializeField]
    private Text totalTxt;

    public void UpdateProgress(int amount, int total, bool effectEnabled = true)
    {
        // The "00" format pads to at least two digits, so 7 shows as "07" and 123 stays "123".
        amountTxt.text = amount.ToString("00");
        totalTxt.text = total.ToString("00");

        // Only exact equality turns the background yellow, and nothing here sets it back.
        if (amount == total)
            background.color = Color.yellow;

        if (effectEnabled)
        {
            // Below the total only the number pulses, and at or above the total the whole counter
            // pulses.
            if (amount < total)
            {
                amountTxt.rectTransform.DOPunchScale(Vector3.one * 1.05f, 0.5f, 1, 1f);
            }
            else
            {
                this.transform.DOPunchScale(Vector3.one * 1.05f, 0.5f, 1, 1f);
            }
        }
    }
}
