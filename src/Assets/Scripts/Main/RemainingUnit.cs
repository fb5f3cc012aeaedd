/*
 * Shows one unit type in a slot, with a background chosen by the unit's element and an amount
 * label. A call to createUnit asks the units inventory to build one unit of that type.
 */
using UnityEngine;
using UnityEngine.UI;

public class RemainingUnit : MonoBehaviour {

    EntityData entityRelated;

    public Image backgroundImg;
    public Image iconImg;
    public Text nameTxt;

    [SerializeField]
    private int amount;

    [SerializeField]
    private Text amountTxt;

    [SerializeField]
    private SlotUnitCreated.BackgroundTypes backgroundTypes;

    private UnitsInventory inventory;

    public EntityData EntityRelated
    {
        get
        {
            return entityRelated;
        }

        set
        {
            entityRelated = value;
            // FIRE, ELECTRIC and ICE get their own backgrounds, and any other element uses the
            // normal one.
            switch (entityRelated.EntityRelated.Element)
            {
                case Element.FIRE:
                    backgroundImg.sprite = backgroundTypes.Fire;
                    break;
                case Element.ELECTRIC:
                    backgroundImg.sprite = backgroundTypes.Lightning;
                    break;
                case Element.ICE:
                    backgroundImg.sprite = backgroundTypes.Ice;
                    break;
                default:
                    backgroundImg.sprite = backgroundTypes.Normal;
                    break;
            }
        }
    }

    public int Amount
    {
        get
        {
            return amount;
        }
        // The label changes only through this setter, so a serialized amount is not shown until
        // Amount is assigned.
        set
        {
            amount = value;
            amountTxt.text = amount.ToString();
        }
    }

    public void createUnit()
    {
        UnitsInventory inventory = UnitsInventory.getUnitsInventory();
        // Always builds exactly one unit of the related entity type.
        inventory.buildUnit(EntityRelated, 1);
    }
}
