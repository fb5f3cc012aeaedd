/*
 * Drives one build-menu slot for a single unit type. It shows the unit's icon and how many are
 * built against the breeding limit, and enables the build button. Start caches the inventories,
 * the "Canvas Messages" canvas and the scene's SlotBuildingController2, fills the slot through
 * UpdateSlotData, and then registers for unit-creation, unit-removal, improvement and language
 * events. A finished creation adds to the shown count directly, while a removal or a level-up
 * re-reads the whole slot. createUnit checks the overall unit limit first and then whether a
 * building slot is free, before it opens the build popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SlotCreateUnit2 : MonoBehaviour, UnitSuscriptor.IUnitCreationFinished, LanguageManager.ILanguageChange, ImprovementSuscriptor.IUnitImprovement,
    UnitSuscriptor.IUnitRemoved, IMonoBehaviour {

    [SerializeField]
    private EntityData entityRelated = null;

    [SerializeField]
    private Text commingTxt = null;

    [SerializeField]
    private Button buildBtn = null;

    [SerializeField]
    private Button infoBtn = null;

    [SerializeField]
    private Image backgroundImg = null;

    [SerializeField]
	private Image icon = null;

	[SerializeField]
	private Text builtTxt = null;

	[SerializeField]
	private Text MaxTxt = null;

	[SerializeField]
	private Image amountBackgroundImg = null;

	[SerializeField]
	private Sprite NormalBackgroundSprite = null;

	[SerializeField]
	private Sprite MaxBackgroundSprite = null;

    [SerializeField]
    private UnitCost unitCostPrefab = null;

    private int builtNro = -1;
    /// <summary>
    /// The setter compares against MaxNro, so MaxNro must already hold the limit. For example, with
    /// MaxNro 5 and a value of 3 the label reads "03", the normal sprite is used and building is
    /// allowed. A value of 5 takes the else branch.
    /// </summary>
    public int BuiltNro {
        get { return builtNro; }
        set {
            builtNro = value;
            if (BuiltNro < MaxNro) {
                builtTxt.text = builtNro.ToString("00");
				amountBackgroundImg.sprite = NormalBackgroundSprite;
                buildBtn.interactable = true;
            }
            else {
                // "MAX" has no digit placeholders, so the label shows those letters instead of the
                // count.
                builtTxt.text = builtNro.ToString("MAX");
				amountBackgroundImg.sprite = MaxBackgroundSprite;
                buildBtn.interactable = false;
            }
        }
    }

    private int maxNro = -1;
    public int MaxNro {
        get { return maxNro; }
        set {
            maxNro = value;
            MaxTxt.text = maxNro.ToString("00");
        }
    }

    private List<UnitCost> costs = new List<UnitCost>();
    private Canvas messageCanvas;
    private UnitsInventory unitsInventory;
    private ResourcesInventory resourcesInventory;
    private SlotBuildingController2 buildingController;

    // Use this for initialization
    void Start() {

        unitsInventory = UnitsInventory.getUnitsInventory();
        resourcesInventory = ResourcesInventory.getResourcesInventory();
        messageCanvas = GameObject.Find("Canvas Messages").GetComponent<Canvas>();
        buildingController = FindObjectOfType<SlotBuildingController2>();

        UpdateSlotData();
        OnLanguageChanged();

        UnitSuscriptor.Instance.addObserver((UnitSuscriptor.IUnitCreationFinished)this);
        UnitSuscriptor.Instance.addObserver((UnitSuscriptor.IUnitRemoved)this);
        ImprovementSuscriptor.Instance.addObserver(this);
        LanguageManager.Instance.AddObserver(this);
    }

    private void UpdateSlotData() {
        if (entityRelated != null) {
            GUIUtils.changeSpriteKeepingProportions(icon, entityRelated.Icon.IconIdle);

            if (!UnitLocks.getUnitLocks().isLocked(entityRelated)) {

                // MaxNro is assigned before BuiltNro because the BuiltNro setter decides the max
                // state from MaxNro.
                UnitDetail unitCreated = this.unitsInventory.getUnitDetailFor(entityRelated);
                this.MaxNro = GameProgress.getGameProgress().calcBreedingLimit();
                this.BuiltNro = unitCreated.Quantity;

                amountBackgroundImg.color = buildBtn.colors.normalColor;
                icon.sprite = entityRelated.Icon.IconIdle;
            }
            else {
                icon.sprite = entityRelated.Icon.IconEmpty;
                buildBtn.interactable = false;
                amountBackgroundImg.color = buildBtn.colors.disabledColor;
                // The three-argument Color constructor sets alpha to 1, so only the RGB of the
                // disabled tint is kept.
                amountBackgroundImg.color = new Color(amountBackgroundImg.color.r, amountBackgroundImg.color.g, amountBackgroundImg.color.b);
                builtTxt.text = "-";
                MaxTxt.text = "-";
            }
        }
        else {
            // With no entity assigned, the slot shows the "coming" text instead of an icon and
            // disables both buttons.
            icon.enabled = false;
            commingTxt.enabled = true;
            buildBtn.interactable = false;
            amountBackgroundImg.color = buildBtn.colors.disabledColor;
            amountBackgroundImg.color = new Color(amountBackgroundImg.color.r, amountBackgroundImg.color.g, amountBackgroundImg.color.b);
			builtTxt.text = "-";
			MaxTxt.text = "-";
            infoBtn.interactable = false;
        }
    }

    public void createUnit() {
        int totalUnits = UnitHelper.getUnitsAmountOfType(entityRelated, true, true);
        int generalTotalUnits = UnitHelper.getUnitsAmount(true, true);
        // Comprobar si no supera el maximo
        int unitLimit = GameProgress.getGameProgress().calcUnitLimit();

        Lang lang = LanguageManager.Instance.GetLang();

        // The base-wide limit is checked before the per-building slot check, so the "too many
        // units" message takes priority.
        if (generalTotalUnits < unitLimit) {
            // Check if I a next slot is available
            if (this.buildingController.canBuild(this.entityRelated)) {
                this.buildingController.popup.Open();
                // The second argument tells the popup whether the player can afford one unit of
                // this type.
                this.buildingController.popup.SetEntity(this.entityRelated, this.resourcesInventory.canBuy(this.entityRelated, 1));
            }
            else {
				// If otherwise there is no building slot left
				ShowMessage.createMessage (lang.getString ("Build_NoSlotsAvailable"), messageCanvas);
            }
        }
        else {
			// If otherwise there are too many units on the base
			ShowMessage.createMessage (lang.getString ("Build_CantCreateMoreUnits"), messageCanvas);
        }
    }

    public void getInfo() {
        MasterMenuController.Instance.InfoController.Open(this.entityRelated);
    }

    /// <summary>
    /// Adds to the cached count instead of re-reading the inventory, and the setter re-evaluates
    /// the max state.
    /// </summary>
    public void OnUnitCreationFinished(EntityData entityData, int amount) {
        if(entityData == this.entityRelated) {
            this.BuiltNro += amount;
        }
    }

    #region IUnitRemoved implementation
    public void OnUnitRemoved(EntityData entityData) {
        if (entityData == entityRelated) {
            this.UpdateSlotData();
        }
    }
    #endregion

    /// <summary>
    /// Unity's overloaded equality makes this return false once the component has been destroyed.
    /// </summary>
    public bool exists() {
        return this != null;
    }

    #region ILanguageChange implementation
    public void OnLanguageChanged() {
        Lang lang = LanguageManager.Instance.GetLang();
        commingTxt.text = lang.getString("coming");
    }
    #endregion

    #region Implemented interface IUnitImprovement
    public void OnUnitSelected(EntityData unitSelected) {
    }

    public void OnUnitLeveledUp(EntityData unitLeveledUp) {
        if(unitLeveledUp == entityRelated) {
            this.UpdateSlotData();
        }
    }
    #endregion
}
