/*
 * Builds a toggle per entity in availableEntities inside slotsContainer and tracks which one is
 * selected; selecting a toggle records it and posts its entity through ImprovementSuscriptor's
 * selection notification.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitSelectedImprovementController : MonoBehaviour
{

    public Transform slotsContainer;
    public List<EntityData> availableEntities;

    public UnitImprovementToggleButton slotUnitImprovementTogPrefab;

    UnitImprovementToggleButton selectedTogBtn;

    private List<UnitImprovementToggleButton> slots = new List<UnitImprovementToggleButton>();

    /// <summary>
    /// Reads the last toggle passed to selectUnit, so it is valid only after a selection has been
    /// made.
    /// </summary>
    public EntityData selectedEntity
    {
        get
        {
            return selectedTogBtn.entityRelated;
        }
    }

    void Start()
    {
        cleanExistingSlot();

        foreach (EntityData entity in availableEntities)
        {
            UnitImprovementToggleButton unitToggleBtn = Instantiate<UnitImprovementToggleButton>(slotUnitImprovementTogPrefab);
            unitToggleBtn.transform.SetParent(slotsContainer);
            unitToggleBtn.transform.localScale = Vector3.one;
            unitToggleBtn.nameTxt.text = entity.NameToDisplay;
            unitToggleBtn.entityRelated = entity;
            // Gives the toggle this controller so it can report its selection and join this
            // object's ToggleGroup.
            unitToggleBtn.setUnitImprovementController(this);
            slots.Add(unitToggleBtn);
        }
    }

    

    void Update()
    {
    }

    public void cleanExistingSlot()
    {
        foreach (Transform children in slotsContainer)
        {
            Destroy(children.gameObject);
        }
    }

    public void selectUnit( UnitImprovementToggleButton togBtn )
    {
        selectedTogBtn = togBtn;
        // The toggle is stored before posting, so listeners reacting to the notification already
        // see it through selectedEntity.
        ImprovementSuscriptor.Instance.postSelectedNotification(togBtn.entityRelated);
    }
}
