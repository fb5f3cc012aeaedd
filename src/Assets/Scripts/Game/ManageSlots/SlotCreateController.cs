/*
 * Fills slotsContainer with one SlotCreateUnit per entity in availableEntities when the scene
 * starts, after clearing whatever children the container already held.
 */
using UnityEngine;
using System.Collections.Generic;

public class SlotCreateController : MonoBehaviour {

    public Transform slotsContainer;
    public List<EntityData> availableEntities; 

    public SlotCreateUnit slotCreateUnitPrefab;

    private List<SlotCreateUnit> slots = new List<SlotCreateUnit>();

    void Start()
    {
        cleanExistingSlot();

        foreach (EntityData entity in availableEntities)
        {
            // entityRelated is assigned in the same frame as Instantiate, so it is in place before
            // the new slot's own Start reads it to build its cost rows.
            SlotCreateUnit slotCreateUnit = Instantiate<SlotCreateUnit>(slotCreateUnitPrefab);
            slotCreateUnit.transform.SetParent(slotsContainer);
            // SetParent keeps world scale, so the scale is reset to 1 under the container.
            slotCreateUnit.transform.localScale = Vector3.one;
            slotCreateUnit.nameTxt.text = entity.NameToDisplay;
            slotCreateUnit.entityRelated = entity;
            slots.Add(slotCreateUnit);
        }        
    }

    public void cleanExistingSlot()
    {
        foreach (Transform children in slotsContainer)
        {
            Destroy(children.gameObject );
        }
    }
    
}
