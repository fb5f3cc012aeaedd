/*
 * Steps through an AttackPatern's details in a loop. Each detail waits its delayTime, then attacks
 * for its duration, after which the index advances and the controller stops the attack. Only one
 * of the two timers is active at a time, and -1 marks the idle one. waitingTime holds off the
 * whole cycle first. startOn pre-fills the delay so the first attack begins on the first active
 * tick.
 */
using UnityEngine;

public class SynchronizedAttackEntity : Entity {

	[SerializeField]
	private AttackPatern attackPatern;
	[SerializeField]
	private int currentAttackIndex = 0;
	[SerializeField]
	private float waitingTime = 0;
	[SerializeField]
	private bool startOn = true;
	private float timeSinceLastAttack;
	private float timeForCurrentAttack;

	public AttackPatern AttackPatern {
		get {
			return attackPatern;
		}
		set {
			attackPatern = value;
		}
	}

	public int CurrentAttackIndex {
		get {
			return currentAttackIndex;
		}
		set {
			currentAttackIndex = value;
		}
	}

	public AttackPatern.AttackPaternDetail CurrentAttack {
		get {
			// currentAttackIndex must be a valid index into Details; the cycle keeps it in range
			// only by wrapping.
			return AttackPatern.Details[currentAttackIndex];
		}
	}

	public float WaitingTime {
		get {
			return waitingTime;
		}
		set {
			waitingTime = value;
		}
	}

	protected override void Start() {
		base.Start ();
		if (startOn) {
			// Without startOn the timer stays at 0, so the first attack waits its full delayTime.
			timeSinceLastAttack = CurrentAttack.delayTime;
		}
	}

	protected override void FixedUpdate() {
		// The destruction countdown runs even while attacks are disabled or waiting; reaching zero
		// ends the entity and skips the rest of the tick.
		if (DestructionTime > 0f) {
			DestructionTime -= Time.fixedDeltaTime;
			if (DestructionTime <= 0f) {
				entityEnd ();
				return;
			}
		}
		if (!AttackEnabled || IsWaiting) {
			return;
		}
		if (waitingTime > 0f) {
			waitingTime -= Time.deltaTime;
			return;
		}
		// Delay phase: once delayTime has passed, this timer is parked at -1 and the attack phase
		// opens.
		if (timeSinceLastAttack >= 0f) {
			timeSinceLastAttack += Time.deltaTime;
			if (CurrentAttack.delayTime <= timeSinceLastAttack) {
				timeSinceLastAttack = -1f;
				timeForCurrentAttack = 0f;
				timeUntilNextAttack = 0f;
			}
		} else if (timeForCurrentAttack >= 0f) {
			timeForCurrentAttack += Time.deltaTime;
			// During the attack phase manageEncounter runs every tick until duration has elapsed.
			manageEncounter();
			if (CurrentAttack.duration <= timeForCurrentAttack) {
				timeForCurrentAttack = -1f;
				timeSinceLastAttack = 0f;
				// Example: with 3 details, index 2 wraps back to 0.
				currentAttackIndex = (currentAttackIndex + 1) % AttackPatern.Details.Count;
				controller.stopAttack();
			}
		}
	}
}
