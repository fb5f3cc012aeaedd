/*
 * Adds a view angle to an attack; the radians property returns half of it, so 90 gives π/4.
 */
using UnityEngine;

public class RadialAttack : Attack
{

    [SerializeField, Range(0, 90)]
    private float angleOfView;



    public float AngleOfViewRadians { get { return angleOfView * Mathf.PI / 360.0f; } }
    public float AngleOfView { get { return angleOfView; } }
}
