/*
 * Adds overridable hooks that run right after the base attack starts and right after it stops.
 */
using UnityEngine;

public class EntityDurableAttackController : EntityController {

	public override void attack () {
		base.attack();

		OnAttackEffectStarted();
	}

	public override void stopAttack () {
		base.stopAttack();

		OnAttackEffectFinished();
	}

	public virtual void OnAttackEffectStarted(){
	}

	public virtual void OnAttackEffectFinished(){
	}
}
