/*
 * Ties a particle effect to an attack's start and finish. effectStarted ensures repeated start
 * calls do not restart the effect. In loopable mode every child ParticleSystem is looped on start
 * and un-looped and stopped on finish, and the object stays active. Otherwise only the main
 * particle plays, and on finish it is stopped and deactivated.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleDurableAttackController : EntityDurableAttackController
{
    [SerializeField]
    private ParticleSystem particle;
    [SerializeField]
    private bool loopable = true;

    private bool effectStarted;

    public override void OnAttackEffectStarted()
    {
        base.OnAttackEffectStarted();
        if (effectStarted == false)
        {
            effectStarted = true;
            // Activation comes first, so GetComponentsInChildren, which skips inactive objects by
            // default, can find the particle.
            particle.gameObject.SetActive(true);
            if (loopable)
            {
                List<ParticleSystem> particles = new List<ParticleSystem>(transform.GetComponentsInChildren<ParticleSystem>());
                particles.ForEach(ps =>
                {
                    ps.time = 0f;
                    ps.loop = true;
                    // Play(false) is used because every child system is already in the list.
                    ps.Play(false);
                });
            }
            else
                particle.Play(true);
        }
    }

    public override void OnAttackEffectFinished()
    {
        base.OnAttackEffectFinished();
        effectStarted = false;
        if (loopable)
        {
            List<ParticleSystem> particles = new List<ParticleSystem>(transform.GetComponentsInChildren<ParticleSystem>());
            particles.ForEach(ps =>
            {
                ps.time = 0f;
                ps.loop = false;
                ps.Stop();
            });
        }
        else
        {
            particle.time = 0f;
            particle.Stop();
            particle.gameObject.SetActive(false);
        }
    }
}
