/*
 * Before attacking, sets the animator's AttackNumber to the animRef of the attack detail whose
 * attack is the entity's current AttackConfig. If none matches, AttackNumber keeps its old value;
 * if several match, the last one wins.
 */
using UnityEngine;

public class MultiAttackController : EntityController
{
    private MultiAttackEntity mAEntity;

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
        foreach (MultiAttackEntity.AttackDetail a in MAEntity.AttacksDetails)
        {
            if (a.attack == this.entity.AttackConfig)
            {
                this.animator.SetInteger("AttackNumber", a.animRef);
            }
        }
        base.attack();
    }
}
