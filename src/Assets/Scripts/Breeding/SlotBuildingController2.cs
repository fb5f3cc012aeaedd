using System.Collections.Generic;
using UnityEngine;

/**
 * Controller para Slots de Construccion de Unitys
 * Suscripted to UnitSuscriptor
 * */
public class SlotBuildingController2 : MonoBehaviour, UnitSuscriptor.IUnitCreationStarted, UnitSuscriptor.IUnitCreationFinished, IMonoBehaviour {
    public Transform slotsContainer;
    public BreedingPopUpController popup;

    List<SlotBuildingUnit2> slots = new List<SlotBuildingUnit2>();

    void Awake()
    {
        // The slot order follows the hierarchy order of GetComponentsInChildren. Slot indexes are
        // also compared against the unlocked-slot amount, so reordering the children changes which
        // slots lock.
        slots = new List<SlotBuildingUnit2>(slotsContainer.GetComponentsInChildren<SlotBuildingUnit2>());
        // Slots are filled from the current inventory before subscribing. Creations already
        // running are shown here, and later ones arrive through the observer calls.
        UpdateUnitsBeingCreated();
        // suscribe of events
        UnitSuscriptor.Instance.addObserver((UnitSuscriptor.IUnitCreationStarted)this);
        UnitSuscriptor.Instance.addObserver((UnitSuscriptor.IUnitCreationFinished)this);
    }

    // Update the slots to adapt to a Unit creation process
    // used on start or reload
    public void UpdateUnitsBeingCreated()
    {
        UnitsInventory uInventory = UnitsInventory.getUnitsInventory();
        List<UnitCreation> unitsBeingCreated = uInventory.UnitsBeingCreated;
        // For each UnitCreation being created, refill the entity slot
        int i = 0;
        foreach (var unit in unitsBeingCreated)
        {
            EntityData entityData = unit.EntityDataRelated;
            float timeLeft = unit.calcLeftTime();
            // A creation that ran out while the game was closed is finished with no delay. It
            // takes no slot, because continue skips i++.
            if (timeLeft <= 0f)
            {
                // Creación unidad terminada pero apagada -> Terminar creación
                StartCoroutine(uInventory.checkUnitCreated(0f, entityData));
                continue;
            }
            else
            {
                // Creación unidades en curso -> Actualizar popups de creación
                SlotBuildingUnit2 same = slots.GetRange(0, i).Find(s => s.EntityRelated == entityData);
                if (same != null) { same.BuildingNro += unit.Amount; same.TimeLeft = timeLeft; continue; }
                // The number of distinct entities in creation must not exceed slots.Count, or this
                // indexer throws.
                SlotBuildingUnit2 slot = slots[i];

                // EntityData already exists or is empty, refill slot!
                if (slot.EntityRelated == null || slot.EntityRelated == entityData)
                {
                    slot.SetEntity(entityData, timeLeft, unit.Amount);
                }
                else // Another entityData is treating to be created
                {
                    // The previous entity's state is cleared before the slot is reused.
                    slot.SetEmpty();
                    slot.SetEntity(entityData, timeLeft, unit.Amount);
                }
            }
            // Next slot, get a new UnitCreation
            i++;
        }

        // If there are remaining slots, because not all created units are creating,
        // set them to empty or locked
        if (i < slots.Count)
        {
            int slotsToSet = GameProgress.getGameProgress().calcBreedingSlotAmount();
            for (; i < slots.Count; i++)
            {
                if (i < slotsToSet)
                {
                    slots[i].SetUnlocked();
                }
                else
                {
                    slots[i].SetLocked();
                }
            }
        }
    }

    /// <summary>
    /// Adds to the slot already showing the same EntityData. Otherwise it takes the first empty
    /// slot. If there is neither, the creation is not shown.
    /// </summary>
    public void OnUnitCreationStarted(UnitCreation unitStarted)
    {
        // check if exists an slot with same entityData to increment BuildingNro
        bool slotIncremented = false;
        foreach (SlotBuildingUnit2 slot in slots)
        {
            if (slot.EntityRelated == unitStarted.EntityDataRelated)
            {
                slotIncremented = true;
                slot.BuildingNro += unitStarted.Amount;
                slot.TimeLeft = unitStarted.calcLeftTime();
                break;
            }
        }

		// add new unit created
		if (!slotIncremented)
		{
            foreach (SlotBuildingUnit2 slot in slots)
            {
                if (slot.IsEmpty())
                {
                    slot.SetEntity(unitStarted.EntityDataRelated, unitStarted.calcLeftTime(), unitStarted.Amount);
                    return;
                }
            }
		}
    }

    /// <summary>
    /// Only the first matching slot is decremented, and it is emptied at zero or below. If no slot
    /// matches, nothing changes.
    /// </summary>
    public void OnUnitCreationFinished(EntityData entityData, int amount) {
        foreach (SlotBuildingUnit2 slot in slots) {
            if (slot.EntityRelated == entityData) {
                // decrement BuildingNro, because creation finished
                slot.BuildingNro -= amount;
                if (slot.BuildingNro <= 0) {
                    // if nothing is being builtd, remove!
                    slot.SetEmpty();
                }
                break;
            }
        }
    }

    /// <summary>
    /// Uses Unity's overloaded ==, so a destroyed component reports false while the C# reference is
    /// still held.
    /// </summary>
    public bool exists() {
        return this != null;
    }

    /// <summary>
    /// True when there is an empty unlocked slot, or a slot already building this entity that a new
    /// creation would merge into.
    /// </summary>
    public bool canBuild(EntityData entityData)
    {
        foreach (SlotBuildingUnit2 slot in slots)
        {
            if ((slot.IsEmpty() && !slot.Locked) || slot.EntityRelated == entityData)
            {
                return true;
            }
        }
        return false;
    }
}
