/*
 * Lets an attack carry a Throwable prefab that can be read or replaced at runtime.
 */
using UnityEngine;

public class ThrowableAttack : Attack
{

    [SerializeField]
    private Throwable throwablePrefab;



    public Throwable ThrowablePrefab { get { return throwablePrefab; } set { throwablePrefab = value; } }
}
