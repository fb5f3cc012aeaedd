/*
 * Entity that carries several attacks, each with a priority, and switches its active AttackConfig
 * between them. Each attack keeps its own in-range and in-attack-range cell lists, and the
 * AttackConfig setter points the base's cellsInRange and cellsInAttackRange at the pair for the
 * attack being made active. Range calculation and enemy search loop over the attacks by making
 * each one active in turn, so the attack left active depends on that loop. Adding and removing
 * attacks keeps the list and both dictionaries in step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MultiAttackEntity : Entity {

	[SerializeField]
	private List<AttackDetail> attacksDetails = new List<AttackDetail>();
	private Dictionary<Attack, List<Cell>> cellsInRangeForAttackDetail;
	private Dictionary<Attack, List<Cell>> cellsInAttackRangeForAttackDetail;

	public List<AttackDetail> AttacksDetails {
		get {
			return attacksDetails;
		}
	}

	public override Attack AttackConfig {
		get {
			return base.AttackConfig;
		}
		protected set {
			base.AttackConfig = value;
			// The dictionary indexer throws KeyNotFoundException for an unknown attack, so every
			// attack must pass through Start or AddAttackDetail before it is assigned; null clears
			// both lists.
			cellsInRange = AttackConfig == null ? null : cellsInRangeForAttackDetail [AttackConfig];
			cellsInAttackRange = AttackConfig == null ? null : cellsInAttackRangeForAttackDetail [AttackConfig]; 
		}
	}

	protected override void Start() {
		cellsInRangeForAttackDetail = new Dictionary<Attack, List<Cell>> (AttacksDetails.Count);
		cellsInAttackRangeForAttackDetail = new Dictionary<Attack, List<Cell>> (AttacksDetails.Count);
		// Each configured attack gets one pair of empty lists; listing the same attack twice makes
		// Dictionary.Add throw.
		AttacksDetails.ForEach (ad => {
			cellsInRangeForAttackDetail.Add(ad.attack, new List<Cell>());
			cellsInAttackRangeForAttackDetail.Add(ad.attack, new List<Cell>());
		});
		base.Start ();
	}
	
	protected override void FixedUpdate () {
		base.FixedUpdate ();
	}

	/// <summary>
	/// Fills each attack's own list by making it active for a moment, then restores the attack that
	/// was active before.
	/// </summary>
	public override void CalcCellsInRange (bool ofAttack = false)
	{
		int numAttacks = AttacksDetails.Count;
		List<Cell> allCells;
		Attack prevAttack = AttackConfig;
		for (int i = numAttacks - 1; i >= 0; i--) {
			AttackConfig = AttacksDetails[i].attack;
			allCells = ofAttack ? cellsInAttackRangeForAttackDetail[AttackConfig]: cellsInRangeForAttackDetail[AttackConfig];
			AttackConfig.SetCellsInRange(allCells, CurrentCell, IsGoingRight, ofAttack);
		}

		AttackConfig = prevAttack;
	}

	public void AddAttackDetail (AttackDetail attackDetail) {
		AttacksDetails.Add (attackDetail);
		cellsInRangeForAttackDetail.Add (attackDetail.attack, new List<Cell> ());
		cellsInAttackRangeForAttackDetail.Add (attackDetail.attack, new List<Cell> ());
	}

	public void RemoveCurrentAttackCheckingAttackLefts() {
		// After an exhausted attack is removed, the last detail becomes active and its ranges are
		// refreshed; if none remain, AttackConfig stays null.
		if (RemoveIfNoMoreAttackLefts(AttacksDetails.FindIndex (attackDet => attackDet.attack == AttackConfig)) && AttacksDetails.Count > 0) {
			AttackConfig = AttacksDetails [AttacksDetails.Count - 1].attack;
			UpdateCellsInRange ();
		}
	}

	private bool RemoveIfNoMoreAttackLefts (int attackIndex) {
		if (AttacksDetails [attackIndex].attack.AttacksLeft == 0) {
			cellsInRangeForAttackDetail.Remove (AttacksDetails [attackIndex].attack);
			cellsInAttackRangeForAttackDetail.Remove (AttacksDetails [attackIndex].attack);
			AttacksDetails.RemoveAt (attackIndex);
			AttackConfig = null;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Any attack other than the active one is dropped from both dictionaries and the list without
	/// changing AttackConfig.
	/// </summary>
	protected void RemoveAttack (Attack attack) {
		if (AttackConfig == attack) {
			RemoveCurrentAttack();
			return;
		}

		if (cellsInRangeForAttackDetail.ContainsKey(attack)) {
			cellsInRangeForAttackDetail.Remove(attack);
		}
		if (cellsInAttackRangeForAttackDetail.ContainsKey(attack)) {
			cellsInAttackRangeForAttackDetail.Remove(attack);
		}
		AttacksDetails.RemoveAll (attackDet => attackDet.attack == attack);
	}

	protected void RemoveCurrentAttack () {
		cellsInRangeForAttackDetail.Remove(AttackConfig);
		cellsInAttackRangeForAttackDetail.Remove(AttackConfig);
		AttacksDetails.RemoveAll (attackDet => attackDet.attack == AttackConfig);
		AttackConfig = null;
	}

	/// <summary>
	/// Sorts ascending by priority and tries attacks from the highest down. It stops at the first
	/// attack whose base search finds a target: a non-null single target, or a non-empty list for
	/// multi-enemy attacks, read from the of-attack fields when ofAttack is set. If none finds one,
	/// the lowest-priority attack stays active.
	/// </summary>
	protected override void UpdateEnemiesInRange (bool ofAttack)
	{
		AttacksDetails.Sort ();
		int attacksCount = AttacksDetails.Count;
		for (int i = attacksCount - 1; i >= 0; i--) {
			AttackConfig = AttacksDetails[i].attack;
			base.UpdateEnemiesInRange(ofAttack);
			if (!(AttackConfig.SingleEnemy && (ofAttack ? enemyInRangeOfAttack != null : enemyInRange != null)) 
			    && !(!AttackConfig.SingleEnemy && (ofAttack ? enemiesInRangeOfAttack.Count > 0 : enemiesInRange.Count > 0))) {
				continue;
			}
			break;
		}
	}

	/// <summary>
	/// Scans every Entity in the scene for each attack, from highest priority down, deleting
	/// attacks with no uses left. It returns on the first targetable, living, in-range entity that
	/// is hostile, or any such entity when FriendlyFire and ofAttack are both set, and leaves that
	/// attack active; otherwise the last detail becomes active.
	/// </summary>
	private void checkEnemyForEachAttack (bool ofAttack = false)
	{
		enemyInRange = null;
		AttacksDetails.Sort ();
		int attacksCount = AttacksDetails.Count;
		Entity[] entities = GameObject.FindObjectsOfType<Entity> ();
		int entitiesCount = entities.Length;
		for (int i = attacksCount - 1; i >= 0; i--) {
			AttackConfig = AttacksDetails [i].attack;
			if (AttackConfig.AttacksLeft == 0) {
				AttacksDetails.RemoveAt (i);
				attacksCount = AttacksDetails.Count;
			} else {
				float minDistToEntity = float.MaxValue;
				for (int e = 0; e < entitiesCount; e++) {
					Entity entity = entities [e];
					if (entity.IsTargetable && !entity.isDead () &&
						((FriendlyFire && ofAttack) || IsEnemy != entity.IsEnemy) && InRange (entity, ofAttack) && getDistanceToEntity(entity) < minDistToEntity) {
						minDistToEntity = getDistanceToEntity(entity);
						enemyInRange = entity;
						return;
					}
				}
			}
		}
		AttackConfig = AttacksDetails [attacksCount - 1].attack;
	}

	/// <summary>
	/// Upgrade configs are matched to attacks by list position, and the Sort calls above reorder
	/// attacksDetails in place, so index i follows the current order. HP is refilled to the new
	/// MaxHP last.
	/// </summary>
	public override void setLevel (int unitLevel) {
		GameProgress gameProgress = GameProgress.getGameProgress ();
		UnitImprovementMultiAttack upgrades = (UnitImprovementMultiAttack) gameProgress.getUnitImprovement (EntityDataRelated);
		Speed = upgrades.Speed;
		MaxHP = upgrades.Life;

		int numAttacks = AttacksDetails.Count;
		Attack currentAttack;
		UnitImprovement.AttackConfiguration attackConfigImprov;
		for (int i = 0; i < numAttacks; i++) {
			currentAttack = attacksDetails [i].attack;
			attackConfigImprov = upgrades.getAttackConfig (i);
			currentAttack.Damage = attackConfigImprov.Damage;
			currentAttack.HitRate = attackConfigImprov.HitRate;
			currentAttack.ViewRange = attackConfigImprov.Range;
		}

		HP = MaxHP;
	}


	[Serializable]
	public class AttackDetail : IComparable {
		public Attack attack;
		public int priority;
		public int animRef;

		/// <summary>
		/// Only a strictly higher priority wins, so ties keep the earliest; an empty list, or
		/// priorities all below 0, yields null.
		/// </summary>
		public static Attack getMaxPriorityAttack (List<AttackDetail> attackDetails) {
			int maxPriority = -1;
			Attack maxPriorityAttack = null;
			attackDetails.ForEach (obj => {
				if (obj.priority > maxPriority) {
					maxPriority = obj.priority;
					maxPriorityAttack = obj.attack;
				} 
			});
			return maxPriorityAttack;
		}
		
		/// <summary>
		/// Sorts ascending by priority, which is why callers walk sorted lists from the end; a null
		/// argument fails at GetType.
		/// </summary>
		public int CompareTo (object obj) {
			if (obj is AttackDetail) {
				return priority - ((AttackDetail) obj).priority;
			}

			System.Type t = obj.GetType();
			throw new System.Exception ("Can't compare Attack detail with " + t);
		}
	}
}
