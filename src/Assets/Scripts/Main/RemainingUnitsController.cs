/*
 * Keeps a running count per entity and shows it as icon slots under a container. Counts are added
 * with addEntityAmount, and Initialize then rebuilds the slots from them. getUnitsRemaining
 * reports the counts themselves rather than the slots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RemainingUnitsController : MonoBehaviour 
{
    public Transform slotsContainer;
    public RemainingUnit remainingUnitPrefab;

    List<RemainingUnit> slots = new List<RemainingUnit>();

    Dictionary<EntityData, int> entityAmountDictionary = new Dictionary<EntityData, int>();

	/// <summary>
	/// Destroys every child of the container, including any not created here; Unity destroys them
	/// at frame end, so they stay in the hierarchy until then.
	/// </summary>
	public void cleanExistingSlot()
	{
		foreach (Transform child in slotsContainer) {
			Destroy (child.gameObject);
		}
		slots.Clear ();
	}

    private void createSlot(EntityData entity, int amount)
    {
        RemainingUnit newUnitSlot = Instantiate(remainingUnitPrefab);
        newUnitSlot.transform.SetParent(slotsContainer);
        newUnitSlot.transform.localScale = Vector3.one;
        newUnitSlot.iconImg.sprite = entity.Icon.IconIdle;
        newUnitSlot.Amount = amount;
        newUnitSlot.EntityRelated = entity;
        slots.Add(newUnitSlot);
    }

    /// <summary>
    /// Repeated calls for one entity add up: 2 then 3 gives 5, and a negative amount lowers the
    /// count.
    /// </summary>
    public void addEntityAmount(EntityData entity, int amount = 1)
    {
        if (entityAmountDictionary.ContainsKey(entity))
            entityAmountDictionary[entity] += amount;
        else
            entityAmountDictionary.Add(entity, amount);
    }

    public void Initialize()
	{
		cleanExistingSlot ();
        foreach (KeyValuePair<EntityData, int> entry in entityAmountDictionary)
        {
            EntityData entityData = entry.Key;
            int amount = entry.Value;
            // Entities at zero or below keep their dictionary entry but get no slot.
            if (amount > 0)
            {
                createSlot(entityData, amount);
            }
            
        }
        
    }

    public List<UnitDetail> getUnitsRemaining()
    {
        // Reports every entry, including those at zero or below, so the list can be longer than
        // slots, whose count only sets the starting capacity.
        List<UnitDetail> units = new List<UnitDetail>(slots.Count);
        foreach (KeyValuePair<EntityData, int> entry in entityAmountDictionary)
        {
            EntityData entityData = entry.Key;
            int amount = entry.Value;
            units.Add(new UnitDetail(entityData, amount));
        }
        return units;
    }

}
