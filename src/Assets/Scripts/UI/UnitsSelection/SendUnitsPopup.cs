using UnityEngine;
using UnityEngine.UI;

/**
 * SendUnitsPopup aparece cuando se quiere mover unidades entre los
 * slots de unidades. Este componente es un singleton.
 */
public class SendUnitsPopup : MonoBehaviour
{

    private static SendUnitsPopup instance;

    // Title
    [SerializeField]
    private Text titleTxt;

    // Units send
    [SerializeField]
    private Text unitsToSendNroTxt;
    private int unitsToSend = 0;

    [SerializeField]
    private Button plusBtn;

    [SerializeField]
    private Button minusBtn;

    UnitDetail unitDetail;
    SlotSet slotSet;
    SlotUnitCreatedDraggable slotUnitCreated;
    bool toSlotSet;

    /// <summary>
    /// Upper bound for the plus button, replaced by the detail's quantity in every SetUnitDetail.
    /// </summary>
    int maxUnits = 1000;

    public static SendUnitsPopup Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SendUnitsPopup>(); // FindObjectOfType MUY LENTO
            }
            return instance;
        }
    }

    public int UnitsToSend
    {
        set
        {
            unitsToSend = value;
            unitsToSendNroTxt.text = value.ToString("00");
        }

        get
        {
            return unitsToSend;
        }
    }

    public UnitDetail UnitDetail
    {
        get
        {
            return unitDetail;
        }
    }

    public EntityData Entity
    {
        get
        {
            return unitDetail.EntityDataRelated;
        }
    }

    void Awake()
    {
        // Set before Close deactivates the object, because FindObjectOfType skips inactive objects
        // and the Instance getter could not find it afterwards.
        instance = this; // VERY IMPORTANT!
        Close();
    }

    public void SetUnitDetail(UnitDetail unitDetail)
    {
        this.unitDetail = unitDetail;
        titleTxt.text = Entity.NameToDisplay;
        UnitsToSend = unitDetail.Quantity;
        maxUnits = unitDetail.Quantity;
    }

    public void SetData(SlotSet slotSet, SlotUnitCreatedDraggable slotUnitCreated, UnitDetail unitDetail, bool toSlotSet)
    {
        this.slotSet = slotSet;
        this.slotUnitCreated = slotUnitCreated;
        this.toSlotSet = toSlotSet;

        // Set unit detail
        SetUnitDetail(unitDetail);

        // Set buttons
        plusBtn.interactable = false;
        // UnitsToSend starts equal to maxUnits, so plus begins disabled. Minus is enabled only
        // above one, so at least one unit is always sent.
        minusBtn.interactable = (maxUnits > 1);
    }

    /**
     * Open Popup to send units 
     */
    public void Open()
    {
        gameObject.SetActive(true);
    }

    /**
     * Close Popup to send units 
     */
    public void Close()
    {
        gameObject.SetActive(false);
    }

    /*
     * Send UnitsToSend
     */
    public void SendUnits()
    {
        if (toSlotSet)
        { // Nuevas unidades -> mirar como acomodar las balas
            // Actualizar remaining, restando en caso de mover entre balas o sumando en caso de enviar a los slots
            if (slotSet.ZombieEntity == null)
            { // Caso 1: Colocar unidades en slots libres
                slotSet.setUnitDetail(new UnitDetail(Entity, UnitsToSend), false);
            }
            else if (slotSet.ZombieEntity == Entity)
            { // Caso 2: Colocar unidades del mismo tipo en otro slot: Sumar a Remaining
                slotSet.setUnitDetail(new UnitDetail(Entity, UnitsToSend + slotSet.Remaining), false);
            }
            else
            { // Caso 3: Colocar unidades de distinta que estaban en balas o unidades libres, reseteando
                // CASO1: Resetear unidades en bala de unidades, sumando los remainings
                SlotUnitCreatedDraggable[] unitsCreated = FindObjectsOfType<SlotUnitCreatedDraggable>();
                foreach (SlotUnitCreatedDraggable uc in unitsCreated)
                {
                    if (uc.entityRelated == slotSet.ZombieEntity)
                    {
                        // Returns the displaced kind's remaining units to the first matching
                        // created slot and takes them out of both totals.
                        uc.Amount += slotSet.Remaining;
                        UnitsToSendController.Instance.TotalUnitsToSend -= slotSet.Remaining;
                        UnitsToSendController.Instance.TotalUnitWeightToSend -= slotSet.Remaining * slotSet.ZombieEntity.Weight;
                        break;
                    }
                }
                // CASO3: Resetear cantidad de unidad que se está viajando
                UnitsToSendController.Instance.RemoveEntityKind(slotSet.ZombieEntity);
                slotSet.setUnitDetail(new UnitDetail(Entity, UnitsToSend), false);
            }

            // In all three cases the sent units leave the created slot and are added to the
            // totals. In case 2 only the new units count, because Remaining was already counted:
            // with Remaining 4 and 3 sent, the slot holds 7 and the totals grow by 3.
            slotUnitCreated.Amount -= UnitsToSend;
            // Move to slot set
            UnitsToSendController.Instance.AddEntityKind(Entity);
            UnitsToSendController.Instance.TotalUnitsToSend += UnitsToSend;
            UnitsToSendController.Instance.TotalUnitWeightToSend += UnitsToSend * Entity.Weight;
        }
        else
        { // Unidades guardadas -> mirar como acomodar los unit created
            // Actualizar amount
            slotUnitCreated.Amount += UnitsToSend;
            slotSet.Remaining -= UnitsToSend;
            // Only an exact zero empties the slot and drops the entity kind from the units to
            // send.
            if (slotSet.Remaining == 0)
            {
                slotSet.setEmpty();
                UnitsToSendController.Instance.RemoveEntityKind(Entity);
            }
            UnitsToSendController.Instance.TotalUnitsToSend -= UnitsToSend;
            // The weight total moves by count times unit weight, e.g. 5 units of weight 2 subtract
            // 10.
            UnitsToSendController.Instance.TotalUnitWeightToSend -= UnitsToSend * Entity.Weight;
        }
        // Close
        Close();
        // Fire event listener
        if (afterSendListeners != null)
        {
            afterSendListeners();
            // Listeners fire once per send, so callers must subscribe again before the next one.
            afterSendListeners = null; // no need to duplicate
        }
    }

    public delegate void OnAfterSendUnits();
    public event OnAfterSendUnits afterSendListeners;

    public void AddUnit()
    {
        UnitsToSend++;
        // These methods don't clamp the count themselves; the buttons keep it between 1 and
        // maxUnits.
        plusBtn.interactable = UnitsToSend < maxUnits;
        minusBtn.interactable = true;
    }

    public void TakeUnit()
    {
        UnitsToSend--;
        // Minus turns off at one, so the popup can never send zero units.
        minusBtn.interactable = UnitsToSend > 1;
        plusBtn.interactable = true;
    }
}
