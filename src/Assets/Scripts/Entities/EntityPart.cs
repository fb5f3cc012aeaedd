/*
 * Caps damage at the part's remaining HP and forwards it to the owner composite. With shared
 * health the part leaves its own HP to the owner; otherwise it also subtracts the amount itself.
 * Hit effects and status are always applied here. Controller reactions and the kill notification
 * run here only when health is not shared.
 */
using System;
using UnityEngine;

public class EntityPart : Entity {

	public EntityComposite owner;


	public EntityPart() {

	}

	//Override receiveDamage to manage shared health
	public override void receiveDamage(int damage, int normalDamage, Element attackElement, StateData statusSet, GameObject attacker, bool smashed, GameObject hitPrefab, string attackSoundEvent) {
		if (this.isDead ()) {
			return;
		}

		// Example: 30 damage on a part with 12 HP sends 12, so the owner never loses more than the
		// part had left.
		int damageToSend = Math.Min (damage, HP);

		if (isSharedHealth ()) {
			owner.receiveDamage (damageToSend, normalDamage, attackElement, statusSet, attacker, smashed, hitPrefab, attackSoundEvent);
		} else {
			owner.receiveDamage (damageToSend, normalDamage, attackElement, statusSet, attacker, smashed, hitPrefab, attackSoundEvent);
			this.HP -= damageToSend;
		}

		// Status is applied only when the attack carries a state set this part is not immune to;
		// the hit effect is flagged to match.
		if (statusSet != null && !statusSet.isImmune (StateImmunity)) {
			manageStatus (statusSet);
			makeHit (hitPrefab, damage, normalDamage, attackElement, true, attackSoundEvent, false);
		} else {
			makeHit (hitPrefab, damage, normalDamage, attackElement, false, attackSoundEvent, this.stateEffect == null);
		}

		// With shared health these steps are skipped here and left to the owner's receiveDamage.
		if (!isSharedHealth ()) {
			if (controller != null) {
				if (isAlive ()) {
					controller.receiveDamage();
				} else {
					manageDead(smashed);
				}
			}

			if (this.isDead()) {
				NotificationCenterCS.DefaultCenter.PostNotification(this, "OnEnemyKilled");
			}
		}
	}

	public bool isSharedHealth() {
		// Requires owner to be assigned, since every hit that gets past the dead check reads it.
		return this.owner.sharedHealth;
	}
}
