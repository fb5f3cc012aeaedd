/*
 * One row in the invest panel, showing a unit type's name, how many are studying against the
 * maximum, and how many the inventory holds. setInfo binds the row to a UnitImprovementCost,
 * copies its entity and refreshes. It also subscribes to unit creation and removal so the
 * available count stays current. It must run before any refresh, or updateInfo dereferences a null
 * cost.
 */
using UnityEngine;
using UnityEngine.UI;

public class InvestUnitPanel : MonoBehaviour, UnitSuscriptor.IUnitCreationFinished, UnitSuscriptor.IUnitRemoved {

    [SerializeField]
    private GeneralImprovementController controller;

    [SerializeField]
    private Text unitNameTxt;
    [SerializeField]
    private Text unitsStudyingTxt;
    [SerializeField]
    private Text unitsAvailableTxt;
    [SerializeField]
    private EntityData entitySelected;

    [SerializeField]
    private UnitImprovementCost improvementCost;

    public GeneralImprovementController Controller {
        get {
            return controller;
        }
        set {
            controller = value;
        }
    }

    public Text UnitNameTxt {
        get {
            return unitNameTxt;
        }
    }

    public Text UnitsStudyingTxt {
        get {
            return unitsStudyingTxt;
        }
    }

    public Text UnitsAvailableTxt {
        get {
            return unitsAvailableTxt;
        }
    }

    public EntityData EntitySelected {
        get {
            return entitySelected;
        }
    }

    public UnitImprovementCost ImprovementCost {
        get {
            return improvementCost;
        }
    }

    public void setInfo(UnitImprovementCost improvementCost) {
        this.improvementCost = improvementCost;
        // EntitySelected mirrors the cost's entity, which GeneralImprovementController uses to
        // look up inventory details.
        entitySelected = improvementCost.EntityDataRelated;
        updateInfo();

        UnitSuscriptor.Instance.addObserver((UnitSuscriptor.IUnitCreationFinished)this);
        UnitSuscriptor.Instance.addObserver((UnitSuscriptor.IUnitRemoved)this);
    }

    private void updateInfo() {
        UnitsInventory inventory = UnitsInventory.getUnitsInventory();
        UnitDetail unitDetail = inventory.getUnitDetailFor(improvementCost.EntityDataRelated);

        UnitNameTxt.text = improvementCost.EntityDataRelated.NameToDisplay;
        // Example: 3 studying with a maximum of 10 shows "03/10"; the "00" format pads to at least
        // two digits.
        UnitsStudyingTxt.text = improvementCost.UnitsStudying.ToString("00") + "/" + improvementCost.MaxUnitsToSit;
        // A missing inventory entry shows "0" instead of dereferencing null.
        UnitsAvailableTxt.text = unitDetail != null ? unitDetail.Quantity.ToString("00") : "0";

        // Red when fewer units study than MinUnitsToSit, dark grey otherwise.
        if(improvementCost.UnitsStudying < improvementCost.MinUnitsToSit) {
            UnitsStudyingTxt.color = Color.red;
        }
        else {
            UnitsStudyingTxt.color = new Color32(50, 50, 50, 255); //Dark grey
        }
    }

    /// <summary>
    /// Only refreshes the display.
    /// </summary>
    public void send() {
        updateInfo();
    }

    public void OnUnitCreationFinished(EntityData entityData, int amount) {
        updateInfo();
    }

    public void OnUnitRemoved(EntityData entityData) {
        updateInfo();
    }

    /// <summary>
    /// Unity's overloaded == makes this false after the component is destroyed.
    /// </summary>
    public bool exists() {
        return this != null;
    }
}
