/*
 * Plays a pooled particle effect: Initialize activates it and plays each child particle system.
 * Restore returns it to the GeneralPool pool named like its object, the name GeneralPool gives
 * each instance.
 */
using UnityEngine;

public class PoolingParticle : MonoBehaviour, IPoolObject
{
    public void Initialize()
    {
        gameObject.SetActive(true);
        foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>())
        {
            particle.Play();
        }
    }

    public void Restore()
    {
        GeneralPool.Instance.returnObject(name, this);
    }
}
