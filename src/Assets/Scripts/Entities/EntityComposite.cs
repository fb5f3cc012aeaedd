/*
 * Applies damage to a composite entity and, when sharedHealth is set, subtracts the same amount
 * from every part in entityParts. Each damaged part notifies its controller, and a dead part has
 * its collider disabled. The composite then reacts to the hit or dies through its own controller.
 * On death it posts "OnEnemyKilled" and disables its own collider.
 */
using System.Collections.Generic;
using UnityEngine;

public class EntityComposite : Entity {

	public List<Entity> entityParts;
	public bool sharedHealth = false;

	public EntityComposite() {

	}

	//Override receiveDamage to manage shared health
	public override void receiveDamage(int damage, int normalDamage, Element attackElement, StateData statusSet, GameObject attacker, bool smashed, GameObject hitPrefab, string attackSoundEvent) {
		// A dead composite ignores later hits, so these hits cannot post the kill notification
		// again.
		if (this.isDead ()) {
			return;
		}

		//Remove health from this entities
		this.HP -= damage;

		//if it has shared health damage the rest of the parts
		Collider2D collider2d; 
		// With shared health, a hit of 10 lowers the composite and each listed part by 10, so
		// their HP stay in step.
		if (sharedHealth) {
			foreach (Entity part in entityParts) {
				part.HP -= damage;

				if (part.Controller != null) {
					if (part.isAlive ()) {
						part.Controller.receiveDamage();
					} 
					else {
						manageDead(smashed);
					}
				}

				if (part.isDead()) {
					if ((collider2d = part.GetComponent<Collider2D>()))
						collider2d.enabled = false;
				}
			}
		}

		if (Controller != null) {
			if (isAlive()) {
				Controller.receiveDamage();
			} 
			else {
				Controller.die();
			}
		}

		if (this.isDead()) {
			NotificationCenterCS.DefaultCenter.PostNotification(this, "OnEnemyKilled");
			if ((collider2d = GetComponent<Collider2D>()))
				collider2d.enabled = false;
		}
	}


}
