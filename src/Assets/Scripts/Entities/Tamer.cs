/*
 * A multi-attack entity that, at start, spawns a second entity on its line and places it at its
 * own position plus an offset. When the current attack is the release attack, makeDamage does not
 * run the base attack. Instead it consumes a use, removes the attack, and with SingleEnemy clears
 * the released entity's IsWaiting flag. Dying with release uses left also clears that flag.
 */
using System;
using UnityEngine;

public class Tamer : MultiAttackEntity {
	[SerializeField]
	private ReleaseAttack releaseAttackData;

	public ReleaseAttack ReleaseAttackData {
		get {
			return releaseAttackData;
		}
	}

	[Serializable]
	public class ReleaseAttack {
		[SerializeField]
		private Attack attackConfig;
		[SerializeField]
		private Entity releasedEntityPrefab;
		[SerializeField]
		private Entity releasedEntity;
		[SerializeField]
		private Vector2 offset = Vector2.zero;

		public Attack AttackConfig {
			get {
				return attackConfig;
			}
		}

		public Entity ReleasedEntityPrefab {
			get {
				return releasedEntityPrefab;
			}
		}

		public Entity ReleasedEntity {
			get {
				return releasedEntity;
			}
			set {
				releasedEntity = value;
			}
		}

		public Vector2 Offset {
			get {
				// Only x is scaled by the camera ratio: with a ratio of 1.2, an offset of (2, 1)
				// becomes (2.4, 1).
				return new Vector2 (offset.x * CameraUtil.RatioProportionToRefRatio (), offset.y);
			}
		}
	}

	protected override void Start()
	{
		base.Start();
		// Spawned in cell 0 of the current line, then moved to the Tamer's position plus Offset.
		ReleaseAttackData.ReleasedEntity = CurrentLine.spawnEnemyInCell(ReleaseAttackData.ReleasedEntityPrefab, 0, Vector2.zero, Vector2.one);
		ReleaseAttackData.ReleasedEntity.transform.position = transform.position + (Vector3) ReleaseAttackData.Offset;
	}

	public override void makeDamage ()
	{
		if (AttackConfig != ReleaseAttackData.AttackConfig)
			base.makeDamage ();
		else if (!isDead() && AttackConfig.AttacksLeft != 0) {
			if (AttackConfig.AttacksLeft > 0) {
				AttackConfig.AttacksLeft--;
			}
			RemoveCurrentAttackCheckingAttackLefts();
			if (SingleEnemy) {
				ReleaseAttackData.ReleasedEntity.IsWaiting = false;
			}
		}
	}

	protected override void manageDead (bool smashed)
	{
		// This lets the released entity act even if the Tamer dies before using the release
		// attack.
		if (AttackConfig == ReleaseAttackData.AttackConfig && AttackConfig.AttacksLeft > 0) {
			AttackConfig.AttacksLeft--;
			if (SingleEnemy) {
				ReleaseAttackData.ReleasedEntity.IsWaiting = false;
			}
		}
		base.manageDead (smashed);
	}
}
