/*
 * Makes an enemy advance in alternating pause and move steps, and draws lightning bolts to its
 * target during an attack. ApplyForwardMovement zeroes moveX and enters a pause until
 * OnNotMovingStepFinished opens a moving step that uses base movement. OnMovingStepFinished ends
 * that step, so the next call starts a new pause; with twoStepsMoving false it moves as the base
 * controller does. The attack hooks aim and enable the bolts, then stop them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DigitalRuby.LightningBolt;
using DG.Tweening;

public class FrankyController : EntityDurableAttackController {
    public List<LightningRef> lightnings;

    protected bool notMovingStep;
    protected bool movingStep;
    protected bool twoStepsMoving=true;

    protected override void ApplyForwardMovement () {
		if(twoStepsMoving) {
            if(!notMovingStep && !movingStep) {
                moveX = 0;
                notMovingStep = true;
            }else if(movingStep){
                base.ApplyForwardMovement();
            }
        }else{
            base.ApplyForwardMovement();
        }
    }

    public void OnNotMovingStepFinished() {
        notMovingStep = false;
        movingStep = true;
    }

    public void OnMovingStepFinished() {
        movingStep = false;
    }
    /// <summary>
    /// Each bolt runs from its start transform to EnemyInRange. The start z is nudged by .001 and
    /// the target is given the same z; ManualMode is set false.
    /// </summary>
    public override void OnAttackEffectStarted () {
        foreach(LightningRef lightning in lightnings) {
            Transform startTransform = lightning.startTransform;
            LightningBoltScript lightningBolt = lightning.lightningBolt;
            Vector3 startPosition = startTransform.position;
            Vector3 target = entity.EnemyInRange.transform.position;
			startPosition.z += .001f;
			lightningBolt.StartObject.transform.position = startPosition;

			target.z = startPosition.z;
            lightningBolt.EndObject.transform.position = target;

			lightningBolt.ManualMode = false;

		}
	}

	/// <summary>
	/// Stops each bolt and sets ManualMode back to true.
	/// </summary>
	public override void OnAttackEffectFinished(){
        foreach(LightningRef lightning in lightnings) {
			lightning.lightningBolt.Stop();
            lightning.lightningBolt.ManualMode = true;
        }
	}

	/// <summary>
	/// Serializable so entries of the lightnings list can be set in the inspector.
	/// </summary>
	[Serializable]
	public class LightningRef {
		public LightningBoltScript lightningBolt;
		public Transform startTransform;
	}
}
