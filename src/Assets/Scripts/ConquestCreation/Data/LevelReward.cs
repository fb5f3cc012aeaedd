/*
 * Bundles the units, unit unlocks and resources granted for a level and, when claimed, passes them
 * to the player's inventories and unit locks; Clone gives each copy its own lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rewards to anyone who completes a level or zone.
/// </summary>
[Serializable]
public class LevelReward : ICloneable
{

    [SerializeField]
    private List<UnitDetail> unitsToAdd;
    [SerializeField]
    private List<EntityData> unitsToUnlock;
    [SerializeField]
    private List<ResourceDetail> resourcesToAdd;

    public List<UnitDetail> UnitsToAdd { get { return unitsToAdd; } }
    public List<EntityData> UnitsToUnlock { get { return unitsToUnlock; } }
    public List<ResourceDetail> ResourcesToAdd { get { return resourcesToAdd; } }

    /// <summary>
    /// Actually adds the rewards to the player.
    /// </summary>
    public void ClaimReward()
    {
        // Adds resources first, then unlocks units, then adds units, each list in order; all three
        // lists must be non-null.
        foreach (ResourceDetail resource in ResourcesToAdd)
        {
            ResourcesInventory.getResourcesInventory().addResource(resource);
        }
        foreach (EntityData unlockedUnit in unitsToUnlock)
        {
            UnitLocks.getUnitLocks().unlock(unlockedUnit);
        }
        unitsToAdd.ForEach(UnitsInventory.getUnitsInventory().addUnitsInmediately);
    }

    public object Clone()
    {
        return new LevelReward()
        {
            unitsToAdd = ArrayUtils.Clone(unitsToAdd),
            unitsToUnlock = new List<EntityData>(unitsToUnlock),
            resourcesToAdd = ArrayUtils.Clone(resourcesToAdd),
        };
    }
}
