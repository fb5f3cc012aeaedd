/*
 * Drives one purchasable unit entry: Start looks up the inventories and the message canvas and
 * builds one UnitCost row per resource in entityRelated's ResourceDetails, and createUnit spends
 * those resources to build one unit. entityRelated must be assigned before Start runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SlotCreateUnit : MonoBehaviour {

    public EntityData entityRelated;
    public Image icon;
    public Text nameTxt;
   

    public Transform costsContainer;
    public UnitCost unitCostPrefab;

    private Canvas messageCanvas;
    private UnitsInventory unitsInventory;
    private ResourcesInventory resourcesInventory;

    private List<UnitCost> costs = new List<UnitCost>();


    void Start()
    {
        unitsInventory = UnitsInventory.getUnitsInventory();       
        resourcesInventory = ResourcesInventory.getResourcesInventory();
        // Needs an active object named Canvas Messages; GameObject.Find returns null otherwise and
        // GetComponent would throw.
        messageCanvas = GameObject.Find("Canvas Messages").GetComponent<Canvas>();

        cleanExistingCost();

        foreach (ResourceDetail resDetail in entityRelated.ResourceDetails)
        {
            UnitCost unitCost = Instantiate<UnitCost>(unitCostPrefab);
            unitCost.transform.SetParent(costsContainer);
            unitCost.transform.localScale = Vector3.one;
            unitCost.setResourceDetail(resDetail);
            costs.Add(unitCost);
        }
    }

    public void cleanExistingCost()
    {
        foreach (Transform children in costsContainer)
        {
            Destroy(children.gameObject);
        }
    }  

    /// <summary>
    /// Checks the unit cap before affordability, so a player at the cap gets the cap message even
    /// when short of resources; with a limit of 10, a count of 9 passes and 10 is refused.
    /// </summary>
    public void createUnit()
    {
        Lang lang = LanguageManager.Instance.GetLang();

        if (UnitHelper.getUnitsAmount(true,true) < GameProgress.getGameProgress().calcUnitLimit())
        {
            if (resourcesInventory.canBuy(entityRelated, 1))
            {
                // canBuy above keeps buy from running when the cost can't be met, and resources
                // are spent before the unit is built.
                resourcesInventory.buy(entityRelated, 1);
                
                unitsInventory.buildUnit(entityRelated, 1);
                
            }
            else
            {
                ShowMessage.createMessage(lang.getString("Build_NotEnoughResources"), messageCanvas);
            }
        }
        else
        {
            ShowMessage.createMessage(lang.getString("Build_CantCreateMoreUnits"), messageCanvas);
        }
    }

}
