/*
 * Shows one entity's slot with its name, icon and count; assigning Amount stores the count and
 * writes it into amountTxt in the same step.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotBuildingUnit : MonoBehaviour {

    public EntityData entityRelated;
    public Image icon;
    public Text nameTxt;
    [SerializeField]
    int amount;

    [SerializeField]
    Text amountTxt;

    public int Amount
    {
        get
        {
            return amount;
        }

        set
        {
            amount = value;
            amountTxt.text = amount.ToString();
        }
    }
}
