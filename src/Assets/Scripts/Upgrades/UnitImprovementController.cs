/*
 * Switches between the requirements panel and the no-more-improvements panel for the selected
 * unit. It subscribes to UnitSuscriptor for creation-finished and removal events and to
 * ImprovementSuscriptor for selection and level-up; each event that concerns the selected entity,
 * and every frame in Update while an entity is selected, calls updateData.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitImprovementController : MonoBehaviour, UnitSuscriptor.IUnitCreationFinished , UnitSuscriptor.IUnitRemoved, ImprovementSuscriptor.IUnitImprovement
{
    public GameObject requirementsPanel;
    public GameObject progressPanel;
    public GameObject noMoreImprovementsPanel;
    public EntityData entitySelected;
    public UnitsInventory inventory;



    GameProgress gameProgress;

    Canvas messageCanvas;

	// Use this for initialization
	void Start () {
        UnitSuscriptor.Instance.addObserver((UnitSuscriptor.IUnitCreationFinished)this);
        UnitSuscriptor.Instance.addObserver((UnitSuscriptor.IUnitRemoved)this);
        
        ImprovementSuscriptor.Instance.addObserver(this);

        gameProgress = GameProgress.getGameProgress();
        inventory = UnitsInventory.getUnitsInventory();
       
        // Needs an active object named Canvas Messages, or GetComponent on the null result throws.
        messageCanvas = GameObject.Find("Canvas Messages").GetComponent<Canvas>();
    }
	
	// Update is called once per frame
	void Update () {
        if(entitySelected != null)
        {
            updateData();
        }
    }

    
   

 

    public void OnUnitCreationFinished(EntityData entityData, int amount)
    {
        if(entityData == entitySelected)
        {
            updateData();
        }
    }   

    public void OnUnitRemoved(EntityData entityData)
    {
        if (entityData == entitySelected)
        {            
            updateData();
        }
    }
   
    public bool exists()
    {
        return this != null;
    }

    public void OnUnitSelected(EntityData unitSelected)
    {
        // Any selection replaces the current entity, and the panels refresh at once rather than on
        // the next frame.
        entitySelected = unitSelected;
        updateData();
    }

    public void OnUnitLeveledUp(EntityData unitLeveledUp)
    {
        if(unitLeveledUp == entitySelected)
        {
            updateData();
        }
    }

    private void updateData()
    {
        // When GameProgress returns no improvement for the entity, the no-more-improvements panel
        // replaces the requirements panel; otherwise the requirements panel is shown.
        UnitImprovement improvement = gameProgress.getProgressFor(entitySelected);

        if(improvement == null)
        {
            showNoMoreImprovements();
        }
        else
        {
            hideNoMoreImprovements();

            GeneralImprovementCost cost = improvement.Cost;
            UnitDetail unitDetail = inventory.getUnitDetailFor(entitySelected);
        }
    }


    private void showNoMoreImprovements()
    {
        requirementsPanel.SetActive(false);
        noMoreImprovementsPanel.SetActive(true);
    }

    private void hideNoMoreImprovements()
    {
        requirementsPanel.SetActive(true);
        noMoreImprovementsPanel.SetActive(false);
    }
}
