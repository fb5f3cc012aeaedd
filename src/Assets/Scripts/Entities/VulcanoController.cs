/*
 * Volcano entity with three fire states: normal fire, a big-fire burst for bigFireDuration after
 * each attack, and a smoke effect after death. Explosions come from a GeneralPool keyed by the
 * prefab's name, created with 5 objects on Start. Each explosion is placed at spawningTransform
 * and handed back by calling Restore 3 seconds later.
 */
using UnityEngine;

public class VulcanoController : EntityController, IPoolUser
{
    [SerializeField]
    private ParticleSystem fireNormal;
    [SerializeField]
    private ParticleSystem fireBig;
    [SerializeField]
    private ParticleSystem smoke;
    [SerializeField]
    private Transform spawningTransform;
    [SerializeField]
    private PoolingParticle explosionPrefab;

    [SerializeField]
    private float bigFireDuration = 1f;

    public Transform SpawningTransform
    {
        get { return spawningTransform; }
        set { spawningTransform = value; }
    }

    public PoolingParticle ExplosionPrefab
    {
        get { return explosionPrefab; }
        set { explosionPrefab = value; }
    }

    protected override void Start()
    {
        base.Start();
        InitializePool();
        EnableNormalFire();
        smoke.gameObject.SetActive(false);
    }

    public override void attack()
    {
        base.attack();
        EnableBigFire();
        // The fire returns to normal after bigFireDuration seconds, for example 1 s with the
        // default value.
        Invoke("EnableNormalFire", bigFireDuration);
    }

    public override void onAnimationMakeDamage()
    {
        base.onAnimationMakeDamage();
        PoolingParticle newExplosion = GeneralPool.Instance.getObject<PoolingParticle>(this.ExplosionPrefab.name);
        newExplosion.Initialize();
        GameObject explosionObject = newExplosion.gameObject;
        Transform previousParent = explosionObject.transform.parent;
        // Reparenting under spawningTransform with a zero local position moves the explosion onto
        // that point. Restoring the previous parent then keeps that world position without the
        // explosion following spawningTransform.
        explosionObject.transform.SetParent(this.spawningTransform);
        explosionObject.transform.localPosition = Vector3.zero;
        explosionObject.transform.SetParent(previousParent);
        newExplosion.Invoke("Restore", 3f);
    }

    public override void die()
    {
        base.die();
        EnableNormalFire();
        // Turning off looping lets the normal fire burn out after death.
        fireNormal.loop = false;
        smoke.gameObject.SetActive(true);
    }

    public void EnableBigFire()
    {
        fireNormal.gameObject.SetActive(false);
        fireBig.gameObject.SetActive(true);
    }

    public void EnableNormalFire()
    {
        fireNormal.gameObject.SetActive(true);
        fireBig.gameObject.SetActive(false);
    }

    public void InitializePool()
    {
        // No pool is created when no explosion prefab is set.
        if ( this.ExplosionPrefab != null )
            GeneralPool.Instance.createPoolIfDoesntExist<PoolingParticle>(this.ExplosionPrefab.name, this.ExplosionPrefab, 5);
    }
}
