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
    }
}
