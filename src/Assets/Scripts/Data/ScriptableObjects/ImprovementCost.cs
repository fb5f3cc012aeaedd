/*
 * Tracks the timed progress of an improvement as a 0 to 1 fraction, advanced by the time elapsed
 * since a checkpoint divided by TotalTime. It keeps a GUI mirror of the checkpoint and has a
 * progress;inProgress;ticks text form.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class ImprovementCost
{
    [Header("Old Stuff")]
    [SerializeField]
    private float totalTime;

    [SerializeField]
    [Range(0,1)]
    private float progress;

    [SerializeField]
    private bool inProgress;

    [SerializeField]
    protected DateTime checkPoint;

    [SerializeField]
    protected GUIDateTime checkPointForGUI;

    public float TotalTime
    {
        get
        {
            return totalTime;
        }

        set
        {
            totalTime = value;
        }
    }

    public float Progress
    {
        get
        {
            return progress;
        }
        set
        {
            progress = value;
        }
    }

    public bool InProgress
    {
        get
        {
            return inProgress;
        }

        set
        {
            // Only a change from false to true stamps the checkpoint, so setting true twice keeps
            // the original start time.
            if (!inProgress && value)
            {
                CheckPoint = System.DateTime.Now;
            }

            inProgress = value;
        }
    }

    public DateTime CheckPoint
    {
        get
        {
            return checkPoint;
        }
        set
        {
            checkPoint = value;
            checkPointForGUI = new GUIDateTime(checkPoint);
        }
    }


    /// <summary>
    /// For example, TotalTime 100, Progress 0.2 and 30 seconds elapsed give 0.5. Overshooting past
    /// 1 clamps to 1 and clears InProgress. The checkpoint always moves to now, so the next call
    /// counts only new time.
    /// </summary>
    public virtual void updateProgress()
    {
        if (Progress < 1)
        {
            float tiempoTranscurrido = TimeManager.calcDifferenceToCurrentTime(CheckPoint);

            Progress += (tiempoTranscurrido / TotalTime);
                        
            if (Progress > 1)
            {
                InProgress = false;
                Progress = 1;
            }
        }
        CheckPoint = System.DateTime.Now;
    }

    public virtual float calcRemainingTime()
    {
        return TotalTime * (1 - Progress);
    }

    public override string ToString()
    {
        string generalImprovementCostInfo = Progress + ";" + InProgress + ";" + checkPoint.Ticks;

        return generalImprovementCostInfo;
    }
}
