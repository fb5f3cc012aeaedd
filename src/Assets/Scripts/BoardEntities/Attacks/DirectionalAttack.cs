/*
 * Shows an attack's heading in the Scene view as a red gizmo line, AttackRange long, along
 * direction.
 */
using UnityEngine;

public class DirectionalAttack : Attack
{

    [Range(0, 360)]
    public float direction;



    protected override void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position, transform.position + (Vector3)MathUtils.PolarToCartesian(new Vector2(direction, AttackRange)));
    }
}
