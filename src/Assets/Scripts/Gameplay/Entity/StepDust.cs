/*
 * Plays the attached dust particle system while the parent entity has a nonzero moveX or moveY,
 * and stops it when both are zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class StepDust : MonoBehaviour
{
    public string idleStateName="Idle";
    public List<SpriteRenderer> childrenSprites;
    ParticleSystem particleDust;
    Animator animator;
    EntityController entity;
    // Start is called before the first frame update
    void Start()
    {
        animator = GetComponent<Animator>();
        entity = GetComponentInParent<EntityController>();
        particleDust = GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        bool wantedPlay = entity.moveX != 0 || entity.moveY != 0;
        // Play or Stop is called only when the wanted state differs from the current one, so a
        // running emission is not restarted every frame.
        if (wantedPlay != particleDust.isPlaying)
        {
            if (wantedPlay && !particleDust.isPlaying)
            {
                particleDust.Play();
            }
            else if (!wantedPlay && particleDust.isPlaying)
            {
                particleDust.Stop();
            }
        }
    }
}
