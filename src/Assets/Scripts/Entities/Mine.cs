/*
 * Makes a mine explode once when hit. A hit from another mine delays the blast by
 * delayedAttackTime through a coroutine, while any other hit explodes it at once. The explosion
 * drops resources, runs the base attack and kills the mine with its own HP.
 */
using System.Collections;
using UnityEngine;

public class Mine : Entity {

	public float delayedAttackTime;

	private bool exploding = false;

	public Mine() {

	}

	protected override void Start() {
		base.Start ();
	}
	
	
	public override void receiveDamage(int damage, int normalDamage, Element attackElement, StateData statusSet, GameObject attacker, bool smashed, GameObject hitPrefab, string attackSoundEvent) {
		
		// In a chain of mines, each blast set off by a mine waits delayedAttackTime seconds,
		// spacing the explosions out.
		if (attacker.GetComponent <Mine> () != null) {
			StartCoroutine (delayedAttack (hitPrefab, damage, normalDamage, attackElement, statusSet != null, attackSoundEvent));
		} else {
			makeHit (hitPrefab, damage, normalDamage, attackElement, statusSet != null, attackSoundEvent, true);
			makeDamage();
		}
	}

	IEnumerator delayedAttack (GameObject hitPrefab, int damage, int normalDamage, Element element, bool effectApplied, string attackSoundEvent) {
		yield return new WaitForSeconds (delayedAttackTime);
		makeHit (hitPrefab, damage, normalDamage, element, effectApplied, attackSoundEvent, true);
		makeDamage ();
	}
	
	public override void makeDamage() {
		AttackConfig.AttackEnabled = true;
		// The exploding flag makes repeated or chained triggers produce only one explosion, and
		// only while attacks remain.
		if (!exploding && AttackConfig.AttacksLeft > 0) {
			exploding = true;
			dropResources ();
			base.makeDamage();
			// Calls Entity's receiveDamage directly, bypassing this override, with damage equal to
			// current HP so the mine dies from its own blast.
			base.receiveDamage (HP, HP, Element.NEUTRAL, null, this.gameObject, false, null, string.Empty);
		}
	}

}
