/*
 * Entity that moves in two alternating animated phases while its animator's Wall flag is true.
 * First the wall moves while the body stands still, then the body moves with base movement.
 * Animation callbacks end each phase. Destroying the shield clears Wall, and movement becomes
 * continuous.
 */
using UnityEngine;

public class WallWalkerController : EntityController
{
    bool movingWall;
    bool movingBody;

    /// <summary>
    /// The flag is stored in the animator, so it also drives the animation state.
    /// </summary>
    private bool Wall
    {
        get
        {
            return animator.GetBool("Wall");
        }
        set
        {
            animator.SetBool("Wall", value);
        }
    }

    protected override void Start()
    {
        base.Start();
        Wall = true;
    }

    protected override void ApplyForwardMovement()
    {
        if (Wall)
        {
            // The MovingWall phase starts only when both flags are clear; during it, this override
            // applies no movement.
            if (!movingWall && !movingBody)
            {
                moveX = 0f;
                movingWall = true;
                animator.SetBool("MovingWall", true);
            }
            else if (movingBody)
            {
                animator.SetBool("MovingWall", false);
                base.ApplyForwardMovement();
            }
        }
        else
        {
            base.ApplyForwardMovement();
        }
    }

    protected override float getSideMovingSpeed(bool moveUp = true)
    {
        // Side movement is twice the base speed, for example 3 when the base returns 1.5.
        return base.getSideMovingSpeed(moveUp) * 2;
    }

    public override void onShieldDestroyed()
    {
        Wall = false;
    }

    public void OnMovingWallFinished()
    {
        movingWall = false;
        movingBody = true;
    }

    public void OnMovingBodyFinished()
    {
        movingBody = false;
    }
}
