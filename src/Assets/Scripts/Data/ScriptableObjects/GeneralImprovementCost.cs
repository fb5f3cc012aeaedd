/*
 * Adds a resource list to ImprovementCost and restores saved progress;inProgress;ticks text into
 * the cost of an existing improvement.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GeneralImprovementCost : ImprovementCost
{
    [Header("Resources")]
    [SerializeField]
    private List<ResourceDetail> resourceDetails;

    public List<ResourceDetail> ResourceDetails
    {
        get
        {
            return resourceDetails;
        }
    }

    public static void ParseAndLoad(Improvement improvement, string data)
    {
        GeneralImprovementCost cost = (improvement is UnitImprovement) ? (improvement as UnitImprovement).Cost : (improvement as GeneralImprovement).Cost;
        string[] parts = data.Split(';');
        cost.Progress = Single.Parse(parts[0]);
        cost.InProgress = Boolean.Parse(parts[1]);
        // Setting InProgress to true stamps the current time, so CheckPoint is assigned afterwards
        // to keep the saved time.
        cost.CheckPoint = new DateTime(long.Parse(parts[2]));
    }
}
