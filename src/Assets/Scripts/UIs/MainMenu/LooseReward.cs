/*
 * Serializable data class holding one reference to a LevelData.
 */
using UnityEngine;

[System.Serializable]
public class LooseReward
{
    public LevelData levelRelated;
}
