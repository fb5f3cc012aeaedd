/*
 * Abstract ScriptableObject base for upgrades. It holds a level and a list of improvements it
 * depends on, and declares progress, time-left, done, in-progress, update and reset members for
 * each subclass to supply.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public abstract class Improvement : ScriptableObject
{
    [SerializeField]
    private int level;

    [SerializeField]
    private List<Improvement> dependencies;

    public int Level
    {
        get
        {
            return level;
        }

        set
        {
            level = value;
        }
    }

    public List<Improvement> Dependencies
    {
        get
        {
            return dependencies;
        }
    }

    public abstract float Progress { get; set; }

    public abstract float TimeLeft { get; }

    public abstract bool isDone();

    public abstract bool isInProgress();

    public abstract void updateProgress();

    public abstract void reset();
}
