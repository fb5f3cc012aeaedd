/*
 * Spawns an explosion for an enemy when it attacks, dies or hits its damage animation event, as
 * the public flags choose. Prefabs with a PoolingParticle are drawn from GeneralPool, whose pool
 * Start creates through InitializePool; other prefabs are instantiated fresh.
 */
using UnityEngine;

public class ExploderController : EntityController , IPoolUser {
	public GameObject explosionPrefab;
	public bool activateOnDie;
	public bool immediateDestroy=true;
	public bool activateOnAttack=true;

	protected override void Start () {
		base.Start ();

		InitializePool ();
	}

	public override void attack () {
		base.attack ();

		// EXPLODE!
		if (activateOnAttack) {
			instantiateExplosion ();
		}

	}

	public override void die () {
		base.die ();

		// Create the explosion
		if (activateOnDie) {
			instantiateExplosion ();
		}
	}

	public override void onAnimationMakeDamage () {
		base.onAnimationMakeDamage ();

		// EXPLODE!
		if (!activateOnAttack) {
			instantiateExplosion ();
		}
	}

	private void instantiateExplosion(){
		if (explosionPrefab != null) {
			PoolingParticle particle=explosionPrefab.GetComponent<PoolingParticle>();
			PoolingParticle poolingParticle=null;
			GameObject explosion;

			if (particle!=null) {
				poolingParticle=GeneralPool.Instance.getObject<PoolingParticle>(explosionPrefab.name);
				poolingParticle.Initialize();
				explosion=poolingParticle.gameObject;
				Transform explosionParentTransform = explosion.transform.parent;
				explosion.transform.SetParent (transform); // So it follows the Dancing Master
				explosion.transform.localPosition = Vector3.zero + new Vector3 (0, 0, -2);
				// SetParent keeps world position by default, so the explosion stays at this
				// enemy's position, offset -2 on z, without following it.
				explosion.transform.SetParent (explosionParentTransform);
			} else {
				explosion = Instantiate (explosionPrefab);
				explosion.transform.SetParent (transform); // So it follows the Dancing Master
				explosion.transform.localPosition = Vector3.zero + new Vector3(0, 0, -2);
				explosion.transform.SetParent (transform.parent);
            }
			// Non-pooled, non-Entity explosions are destroyed after 5 seconds and pooled ones
			// restored after 5. Remaining Entity explosions take this enemy's line and tile.
			Entity e = explosion.GetComponent<Entity> ();
			if (e == null && poolingParticle==null) {
				Destroy (explosion, 5);
			} else if(poolingParticle!=null) {
				poolingParticle.Invoke("Restore",5);
			}else {
				e.CurrentLine = entity.CurrentLine;
				e.CurrentFloorTile = entity.CurrentFloorTile;
			}

		}


		// This runs even without a prefab.
		if (immediateDestroy) {
			entity.entityEnd ();
		}
	}

	public void InitializePool(){
		if (explosionPrefab == null) {
			return;
		}
		PoolingParticle particle=explosionPrefab.GetComponent<PoolingParticle>();

		if (particle!=null) {
			// A component's name is its GameObject's name, so this key matches the
			// explosionPrefab.name lookup.
			GeneralPool.Instance.createPoolIfDoesntExist<PoolingParticle>(particle.name,particle,5);
		}
	}
}
