/*
 * Fills a progress image to a fraction and turns the whole indicator yellow once it reaches full.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressIndicatorBar : MonoBehaviour {

    [SerializeField]
    private Image progress;

    private Image[] childrenImages;

    // Use this for initialization
    void Start () 
    {
        // Collects every Image on this object and its children, which Unity includes the object's
        // own Image in.
        childrenImages = GetComponentsInChildren<Image>();
    }

    public void UpdateProgress(float percentage)
    {
        progress.fillAmount = percentage;
        // Only turns yellow and never resets the colour. For example, 1.0 turns yellow, while 0.99
        // leaves the colours as they were.
        if (percentage >= 1)
        {
            foreach (Image i in childrenImages)
            {
                i.color = Color.yellow;
            }
        }
    }

    void checkIfVisible()
    {
        // The indicator counts as visible only strictly between empty and full, so 0 and 1 both
        // hide it.
        bool isIndicatorVisible = (progress.fillAmount > 0f && progress.fillAmount < 1f);
        for (int i = 0; i < childrenImages.Length; i++)
        {
            childrenImages[i].enabled = isIndicatorVisible;
        }
    }
}
