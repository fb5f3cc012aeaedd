/*
 * Keeps a set of slots for the units the player owns and a current/max units label in step with
 * UnitsInventory. Start builds one slot per inventory entry, skipping empty ones when
 * showOnlyCreated is set, sums their quantities into CurrentAmount and then subscribes to
 * UnitSuscriptor. The count rises when a creation starts and falls on each removal, while slots
 * are updated or added when a creation finishes and dropped when the inventory quantity reaches
 * zero.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SlotCreatedController : MonoBehaviour, UnitSuscriptor.IUnitCreationStarted, UnitSuscriptor.IUnitCreationFinished, UnitSuscriptor.IUnitRemoved
{

    public Transform slotsContainer;

    public SlotUnitCreated slotCreatedUnitPrefab;

    public Text maxUnitAmountText;

    private UnitsInventory unitsInventory;

    private List<SlotUnitCreated> slots = new List<SlotUnitCreated>();

    private int currentAmount;

    public bool showOnlyCreated = true;

	// Use this for initialization
	void Start ()
	{
	    cleanExistingSlot();

	    unitsInventory = UnitsInventory.getUnitsInventory();

	    List<UnitDetail> unitDetails = unitsInventory.UnitDetails;
        foreach(UnitDetail unitDetail in unitDetails)
        {
            // Example: quantities 2, 0 and 3 with showOnlyCreated give two slots and a
            // CurrentAmount of 5.
            if (showOnlyCreated && unitDetail.Quantity <= 0) continue;

            EntityData entity = unitDetail.EntityDataRelated;
            createSlot(entity);
            CurrentAmount += unitDetail.Quantity;
        }
        GameProgress progress = GameProgress.getGameProgress();
        // The assigned value is not stored; this only refreshes the label, whose limit is read
        // fresh from GameProgress.
        CurrentMaxAmount = progress.calcUnitLimit();

        UnitSuscriptor.Instance.addObserver((UnitSuscriptor.IUnitCreationStarted)this);
        UnitSuscriptor.Instance.addObserver((UnitSuscriptor.IUnitCreationFinished)this);
        UnitSuscriptor.Instance.addObserver((UnitSuscriptor.IUnitRemoved)this);
	}

    public int CurrentAmount
    {
        get
        {
            return currentAmount;
        }

        set
        {
            currentAmount = value;
            if(maxUnitAmountText != null)
            {
                maxUnitAmountText.text = "Units limit: " + currentAmount + "/" + CurrentMaxAmount + "";
            }
        }
    }

    public int CurrentMaxAmount
    {
        get
        {
            return GameProgress.getGameProgress().calcUnitLimit();
        }

        set
        {
            if (maxUnitAmountText != null)
            {
                maxUnitAmountText.text = "Units limit: " + currentAmount + "/" + CurrentMaxAmount + "";
            }

        }
    }

    public void cleanExistingSlot()
    {
        foreach (Transform children in slotsContainer)
        {
            Destroy(children.gameObject);
        }
    }
  
    private void createSlot(EntityData entity)
    {
        SlotUnitCreated slotCreatedUnit = Instantiate<SlotUnitCreated>(slotCreatedUnitPrefab);
        slotCreatedUnit.transform.SetParent(slotsContainer);
        slotCreatedUnit.transform.localScale = Vector3.one;

        // Wraps the entity and its current inventory quantity in a new UnitDetail; SetUnitDetail
        // then fills name, lock state, amount and level.
        slotCreatedUnit.SetUnitDetail( new UnitDetail(entity, unitsInventory.getUnitDetailFor(entity).Quantity) );
        slots.Add(slotCreatedUnit);
    }

    private void removeSlot(EntityData entity)
    {
        foreach (SlotUnitCreated slotCreatedUnit in slots)
        {
            if (slotCreatedUnit.entityRelated == entity)
            {
                // Breaks right after removing, since continuing the foreach over a list it just
                // changed would throw; only the first matching slot is removed.
                slots.Remove(slotCreatedUnit);
                Destroy(slotCreatedUnit.gameObject);
                break;
            }
        }
    }

    /// <summary>
    /// Leaves CurrentAmount alone, as it already rose in OnUnitCreationStarted; only the matching
    /// slot's count is refreshed from the inventory, or a slot is created for a new entity.
    /// </summary>
    public void OnUnitCreationFinished(EntityData entityData, int amount)
    {
        bool exists = false;
        foreach(SlotUnitCreated slotCreatedUnit in slots)
        {
            if(slotCreatedUnit.entityRelated == entityData)
            {
                int newAmount = unitsInventory.getUnitDetailFor(entityData).Quantity;
                exists = true;
                slotCreatedUnit.Amount =  newAmount; 
                break;
            }
        }

        if(!exists)
        {
            createSlot(entityData);
        }
    }

    public void OnUnitCreationStarted(UnitCreation unitStarted)
    {
        CurrentAmount++;
    }

    /// <summary>
    /// The label count drops by one per notification, and the entity's slot is destroyed once its
    /// inventory quantity is zero or less.
    /// </summary>
    public void OnUnitRemoved(EntityData entityData)
    {
        int newAmount = unitsInventory.getUnitDetailFor(entityData).Quantity;
        CurrentAmount--;

        if(newAmount <= 0)
            removeSlot(entityData);
    }

    /// <summary>
    /// Unity overloads != for destroyed objects, so this turns false once the component is
    /// destroyed and UnitSuscriptor then drops it.
    /// </summary>
    public bool exists()
    {
        return this != null;
    }
}
