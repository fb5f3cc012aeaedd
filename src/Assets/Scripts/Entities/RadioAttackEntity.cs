/*
 * Checks targets against a cone rather than a straight line. In that mode, InRange compares
 * distance with the attack or view range and tests an angle against the RadialAttack's view angle.
 * Unless both sides are checked, the target must also be on the side the entity faces.
 * AttackConfig must be a RadialAttack, or the angle properties fail after the `as` cast yields
 * null. Editor gizmos draw the range circle and the cone's edges.
 */
using UnityEngine;

public class RadioAttackEntity : Entity {

	private float quarterOfPI = Mathf.PI / 4;
	private float halfOfPI = Mathf.PI / 2;

	public RadioAttackEntity() {

	}
	public float AngleOfView {
		get {
			return (AttackConfig as RadialAttack).AngleOfView;
		}
	}
	public float AngleOfViewRadians {
		get {
			return (AttackConfig as RadialAttack).AngleOfViewRadians;
		}
	}

	public override bool InRange (Entity entity, bool ofAttack)
	{
		if (entity == null) {
			return false;
		}
		Vector2 otherPos = entity.transform.position;
		if (!entity.IsTargetable)
			return false;
		// In single-line mode the cone is ignored and the base range check decides.
		if (SingleLineRange) {
			return base.InRange (entity, ofAttack);
		}
		
		float magnitude, theta;
		// A horizontal offset derived from the two entities' lines is added before the distance
		// and angle are measured.
		Vector2 distance = entity.transform.position - transform.position + Vector3.right * Line.calcPerspectiveOffset(CurrentLine, entity.CurrentLine);
		// Halving Atan2 and folding values above π/4 maps front and back alike into [0, π/4]. At
		// 45° Atan2 gives π/4, which becomes π/8. At 135° it gives 3π/4, which halves to 3π/8 and
		// folds to π/8. Straight behind gives π/2, which folds to 0.
		theta = Mathf.Abs(Mathf.Atan2 (distance.y, distance.x) / 2);
		theta = theta > quarterOfPI ? halfOfPI - theta : theta;
		magnitude = distance.magnitude;
		float range = ofAttack ? RealAttackRange : RealViewRange;
		
		// The side test passes for any side with CheckRangeBothSides; otherwise a right-facing
		// entity needs the target's x at or beyond its own, and a left-facing one at or before it.
		return magnitude <= range && theta <= AngleOfViewRadians &&    //According to distance and angle
			(((CheckRangeBothSides || (isGoingRight && otherPos.x >= transform.position.x)) || (!isGoingRight && otherPos.x <= transform.position.x)));
	}


	private void OnDrawGizmos() {
		Gizmos.color = Color.yellow;
		float scale = 1.4f;
		Gizmos.DrawWireSphere (transform.position, AttackConfig.AttackRange * scale);
		Gizmos.color = Color.white;
		// The circle is drawn at 1.4 times the attack range; when facing left, the edge angles are
		// mirrored around 180.
		Gizmos.DrawLine(transform.position, transform.position + (Vector3)MathUtils.PolarToCartesian(new Vector2(IsGoingRight ? AngleOfView : 180 - AngleOfView, AttackConfig.AttackRange * scale)));
		Gizmos.DrawLine(transform.position, transform.position + (Vector3)MathUtils.PolarToCartesian(new Vector2(IsGoingRight ? -AngleOfView : 180 + AngleOfView, AttackConfig.AttackRange * scale)));
	}

}
