/*
 * Blinks a sprite to show a target: Show starts an endless fade between the sprite's current alpha
 * and 0.8, and Stop kills it and hides the sprite. Two serialized flags let the inspector call
 * Show and Stop, and they are handled in LateUpdate.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Plugins.Options;

public class TargetIndicator : MonoBehaviour
{
    public SpriteRenderer indicatorSpriteRenderer; 

    private Tween showTween;
    
    [SerializeField]
    private bool flagOn;

    [SerializeField]
    private bool flagOff;

    private void LateUpdate()
    {
        if (this.flagOn)
        {
            this.flagOn = false;
            this.Show();
        }

        if (this.flagOff)
        {
                
            this.flagOff = false;
            this.Stop(true);
        }
    }

    public void Show()
    {
        // Stopping first keeps only one looping tween on the sprite.
        if (this.showTween != null)
            this.Stop(true);
        
        indicatorSpriteRenderer.enabled = true;
        
        // Each leg takes 0.5 s, and loop count -1 repeats it until killed.
        showTween = indicatorSpriteRenderer.DOFade(.8f, .5f)
            .SetLoops(-1, LoopType.Yoyo);
    }

    public void Stop(bool fromUpdate = false)
    {
        if (showTween != null)
        {
            showTween.Kill();
            showTween = null;
        }

        // Alpha goes to zero so the next Show fades up from invisible.
        this.indicatorSpriteRenderer.color = new Color(
            this.indicatorSpriteRenderer.color.r,
            this.indicatorSpriteRenderer.color.g,
            this.indicatorSpriteRenderer.color.b,
            0);

        indicatorSpriteRenderer.enabled = false;
        // A call from outside the flag handling leaves flagOff true, so the next LateUpdate runs
        // Stop(true) once more and clears it.
        this.flagOff = !fromUpdate;
    }
}
