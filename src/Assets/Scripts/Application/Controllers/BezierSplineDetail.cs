/*
 * Serializable map data: a spline plus one detail per curve, marking its point as a starting base,
 * a level, or a reward; the Is… methods let the map builder tell these cases apart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BezierCurveDetail
{
    [SerializeField]
    bool startingPoint;
    [SerializeField]
    LevelData levelRelated;
    [SerializeField]
    LooseReward reward;

    public bool StartingPoint { get { return startingPoint; } }
    public LevelData LevelRelated { get { return levelRelated; } }
    public LooseReward Reward { get { return reward; } }

    public bool IsStartingPoint()
    {
        return startingPoint;
    }

    public bool IsLevelPoint()
    {
        return levelRelated != null;
    }

    public bool IsRewardPoint()
    {
        // A reward counts only when it is tied to a level, because the map reads that level's
        // progress to choose path dots.
        return reward != null && reward.levelRelated != null;
    }
}

[Serializable]
public class BezierSplineDetail
{
    public BezierSpline spline;
    public List<BezierCurveDetail> curvesRelated;
}
