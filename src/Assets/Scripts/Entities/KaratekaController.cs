/*
 * Karateka variant of the thrower: it picks the throw animation for the current attack and counts
 * down that attack's uses. It pauses the entity for delayAfterThrowAttack after each throw. When
 * AttacksLeft reaches zero, it asks the multi-attack entity to drop the attack and points
 * AttackNumber at the next one.
 */
using System.Collections;
using UnityEngine;

public class KaratekaController : ThrowerController
{
    private MultiAttackEntity mAEntity;

    [SerializeField]
    private float delayAfterThrowAttack = 0.5f;

    /// <summary>
    /// Casts the entity once and caches the result.
    /// </summary>
    private MultiAttackEntity MAEntity
    {
        get
        {
            if (mAEntity == null)
                mAEntity = (MultiAttackEntity)entity;
            return mAEntity;
        }
    }

    public override void attack()
    {
        // With a single attack no AttackNumber is chosen; only the Land flag is cleared.
        if (MAEntity.AttacksDetails.Count > 1)
        {
            foreach (MultiAttackEntity.AttackDetail a in MAEntity.AttacksDetails)
            {
                if (a.attack == this.entity.AttackConfig)
                {
                    this.animator.SetInteger("AttackNumber", a.animRef);
                }
            }
        }
        else
        {
            this.animator.SetBool("Land", false);
        }
        base.attack();
    }

    public override void onAnimationThrow()
    {
        if (this.entity.isDead() || this.TargetEntity == null)
            return;
        base.onAnimationThrow();
        // The count is decremented even when base.onAnimationThrow returned early because the
        // attack is not throwable.
        this.entity.AttackConfig.AttacksLeft--;
        if (this.entity.AttackConfig.AttacksLeft == 0)
        {
            MAEntity.RemoveCurrentAttackCheckingAttackLefts();
            if (MAEntity.AttacksDetails.Count > 0)
                this.animator.SetInteger("AttackNumber", MAEntity.AttacksDetails[0].animRef);
        }
        // IsWaiting stays true until ResumeUpdate clears it after delayAfterThrowAttack seconds.
        MAEntity.IsWaiting = true;
        StartCoroutine(ResumeUpdate(delayAfterThrowAttack));
    }

    private IEnumerator ResumeUpdate(float waitingTime)
    {
        yield return new WaitForSeconds(waitingTime);
        MAEntity.IsWaiting = false;
    }

    public override void stopAttack()
    {
        base.stopAttack();
        this.animator.SetBool("Land", true);
    }
}
