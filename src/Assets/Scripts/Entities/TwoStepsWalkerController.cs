/*
 * Makes forward movement alternate between a pause and a moving step, driven by animation
 * callbacks, while twoStepsMoving is true.
 */
using UnityEngine;

public class TwoStepsWalkerController : EntityController
{
    protected bool notMovingStep;
    protected bool movingStep;
    protected bool twoStepsMoving = true;

    protected override void ApplyForwardMovement()
    {
        if (twoStepsMoving)
        {
            // With both flags clear, a pause starts; while only notMovingStep is set, this
            // override applies no movement.
            if (!notMovingStep && !movingStep)
            {
                moveX = 0f;
                notMovingStep = true;
            }
            else if (movingStep)
            {
                base.ApplyForwardMovement();
            }
        }
        else
        {
            base.ApplyForwardMovement();
        }

    }

    /// <summary>
    /// The pause ends, and base movement applies until OnMovingStepFinished clears movingStep and
    /// the next call starts a new pause.
    /// </summary>
    public void OnNotMovingStepFinished()
    {
        notMovingStep = false;
        movingStep = true;
    }

    public void OnMovingStepFinished()
    {
        movingStep = false;
    }
}
