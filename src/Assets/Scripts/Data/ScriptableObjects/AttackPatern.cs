/*
 * Holds an editable list of timing entries as a ScriptableObject asset, each entry pairing a delay
 * with a duration.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AttackPatern : ScriptableObject
{
    [Serializable]
    public class AttackPaternDetail
    {
        public float delayTime;
        public float duration;
    }

    [SerializeField] private List<AttackPaternDetail> details;

    public List<AttackPaternDetail> Details
    {
        get { return details; }
        set { details = value; }
    }
}
