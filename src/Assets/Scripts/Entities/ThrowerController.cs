/*
 * Spawns a Throwable projectile when the throw animation fires. This happens only if the entity's
 * AttackConfig is a ThrowableAttack, the entity is alive and a target is set. Flags optionally
 * copy the owner's damage, hit rate and view range onto the projectile's own attack config.
 * InitializePool forwards pool setup to the projectile prefab.
 */
using UnityEngine;

public class ThrowerController : EntityController, IPoolUser
{
    [SerializeField]
    private Entity targetEntity;
    [SerializeField]
    private Transform spawningTransform;
    [SerializeField]
    private bool copyOwnerDamage;
    [SerializeField]
    private bool copyOwnerHitRate;
    [SerializeField]
    private bool copyOwnerViewRange;

    public Entity TargetEntity
    {
        get
        {
            return this.targetEntity;
        }
        set
        {
            this.targetEntity = value;
        }
    }

    public Transform SpawningTransform
    {
        get
        {
            return this.spawningTransform;
        }

        set
        {
            this.spawningTransform = value;
        }
    }

    public virtual void onAnimationThrow()
    {
        ThrowableAttack attack = this.entity.AttackConfig as ThrowableAttack;

        if (attack == null || entity.isDead() || this.targetEntity == null)
        {
            return;
        }

        // A new instance is made for each throw; the prefab's own values are the defaults the copy
        // flags override.
        Throwable bullet = Instantiate(attack.ThrowablePrefab) as Throwable;
        bullet.Owner = entity;
        if ( copyOwnerDamage )
        {
            bullet.AttackConfig.Damage = entity.AttackConfig.Damage;
        }

        if (copyOwnerHitRate)
        {
            bullet.AttackConfig.HitRate = entity.AttackConfig.HitRate;
        }

        if (copyOwnerViewRange)
        {
            bullet.AttackConfig.ViewRange = entity.AttackConfig.ViewRange;
        }

        bullet.Target = this.targetEntity;
        bullet.ThrowerController = this;
        // The projectile starts at the thrower's x and y but at the target's z.
        bullet.transform.position = new Vector3(this.entity.transform.position.x, this.entity.transform.position.y, this.targetEntity.transform.position.z);
        // The projectile is parented beside the thrower rather than under it.
        bullet.transform.SetParent(this.transform.parent);
        bullet.CurrentLine = entity.CurrentLine;
    }

    public void InitializePool()
    {
        ThrowableAttack attack = this.entity.AttackConfig as ThrowableAttack;
        if (attack == null)
            return;

        // Pool setup is skipped when the attack is not throwable or has no prefab.
        Throwable bullet = attack.ThrowablePrefab;
        if (bullet == null)
            return;

        bullet.InitializePool();
    }
}
