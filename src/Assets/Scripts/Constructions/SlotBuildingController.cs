/*
 * Shows one UI slot for each kind of unit currently in production, along with how many of that
 * kind are being made. On Start it clears the container and groups the inventory's in-progress
 * creations by EntityData into entityAmountDictionary. It then creates one slot per distinct
 * entity in first-seen order, and only after that subscribes to unit creation start and finish
 * events. From then on, OnUnitCreationStarted raises a count or adds a slot.
 * OnUnitCreationFinished lowers a count and destroys the slot once its amount reaches zero or
 * below.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SlotBuildingController : MonoBehaviour, UnitSuscriptor.IUnitCreationStarted, UnitSuscriptor.IUnitCreationFinished {
    public Transform slotsContainer;
    public SlotBuildingUnit slotBuildingUnitPrefab;

    /// <summary>
    /// Slots currently shown, searched linearly by entityRelated in both event handlers; a slot
    /// leaves this list at the same moment its GameObject is destroyed.
    /// </summary>
    private List<SlotBuildingUnit> slots = new List<SlotBuildingUnit>();

    /// <summary>
    /// Count of in-progress creations per entity; createSlot reads the initial Amount from here, so
    /// the entry must exist before createSlot is called.
    /// </summary>
    private Dictionary<EntityData, int> entityAmountDictionary = new Dictionary<EntityData, int>();

    private void Start() {
        cleanExistingSlot();
        UnitsInventory unitsInventory = UnitsInventory.getUnitsInventory();
        List<UnitCreation> creations = unitsInventory.UnitsBeingCreated;
        // Keeps distinct entities in the order first met; e.g. creations A, B, A give counts A=2,
        // B=1 and two slots, A then B.
        List<EntityData> entities = new List<EntityData>();
        EntityData entityData;
        foreach (UnitCreation creation in creations) {
            entityData = creation.EntityDataRelated;
            if (entityAmountDictionary.ContainsKey(entityData)) {
                entityAmountDictionary[entityData]++;
            }
            else {
                entityAmountDictionary.Add(entityData, 1);
                entities.Add(entityData);
            }
        }
        foreach (EntityData entity in entities) {
            this.createSlot(entity);
        }
        // The casts select the matching addObserver overloads; subscribing happens after the
        // snapshot slots exist.
        UnitSuscriptor.Instance.addObserver((UnitSuscriptor.IUnitCreationStarted)this);
        UnitSuscriptor.Instance.addObserver((UnitSuscriptor.IUnitCreationFinished)this);
    }

    public void cleanExistingSlot() {
        foreach (Transform child in slotsContainer) {
            Destroy(child.gameObject);
        }
    }

    private void createSlot(EntityData entity) {
        SlotBuildingUnit slot = Instantiate(slotBuildingUnitPrefab);
        slot.transform.SetParent(slotsContainer);
        // SetParent keeps world scale by default, so the local scale is reset to show the prefab
        // at its own size inside the container.
        slot.transform.localScale = Vector3.one;
        slot.nameTxt.text = entity.NameToDisplay;
        slot.Amount = entityAmountDictionary[entity];
        slot.entityRelated = entity;
        slots.Add(slot);
    }

    public void OnUnitCreationStarted(UnitCreation unitStarted) {
        bool found = false;
        foreach (SlotBuildingUnit slot in slots) {
            if (slot.entityRelated == unitStarted.EntityDataRelated) {
                found = true;
                slot.Amount++;
                break;
            }
        }
        if (!found) {
            EntityData entity = unitStarted.EntityDataRelated;
            // Reached only when no slot matches, so the entity gets a new count entry before
            // createSlot reads it.
            if (entityAmountDictionary.ContainsKey(entity)) {
                entityAmountDictionary[entity]++;
            }
            else {
                entityAmountDictionary.Add(entity, 1);
            }
            this.createSlot(entity);
        }
    }

    public void OnUnitCreationFinished(EntityData entityData, int amount) {
        foreach(SlotBuildingUnit slot in slots) {
            if(slot.entityRelated == entityData) {
                // Example: a slot at 3 finishing 2 drops to 1 and the dictionary stores 1;
                // finishing 3 drops to 0, so the entry is removed and the slot destroyed.
                slot.Amount -= amount;
                if (slot.Amount > 0) {
                    entityAmountDictionary[entityData] = slot.Amount;
                }
                else {
                    entityAmountDictionary.Remove(entityData);
                }
                if (slot.Amount <= 0) {
                    // Removing from the list inside the foreach works only because the loop breaks
                    // right after.
                    this.slots.Remove(slot);
                    Destroy(slot.gameObject);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Unity's overloaded == makes a destroyed component equal null, so this returns false once the
    /// object is gone.
    /// </summary>
    public bool exists() {
        return this != null;
    }
}
