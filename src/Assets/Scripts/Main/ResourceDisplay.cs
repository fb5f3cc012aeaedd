/*
 * Shows the icon and quantity of one resource, switching to an empty icon when none is left.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ResourceDisplay : MonoBehaviour
{
    [SerializeField]
    private Image resourceIconImg;
    [SerializeField]
    private Image resourceEmptyImg;
    [SerializeField]
    private Text amountTxt;

    [SerializeField]
    private ResourceDetail resourceAssociated;

    private int amount;


    public ResourceDetail ResourceAssociated
    {
        get
        {
            return resourceAssociated;
        }

        set
        {
            resourceAssociated = value;
            resourceIconImg.sprite = resourceAssociated.Resource.Icon;
            resourceEmptyImg.sprite = resourceAssociated.Resource.EmptyIcon;
            // Goes through the Amount setter so the label and icons match the resource's Quantity.
            Amount = resourceAssociated.Quantity;
        }
    }

    public int Amount
    {
        get
        {
            return amount;
        }

        set
        {
            amount = value;
            // Pads to two digits, so 5 shows as "05".
            amountTxt.text = amount.ToString("00");
            // Exactly one of the two icons is active, with the empty icon used for zero and for
            // negative amounts.
            resourceIconImg.gameObject.SetActive(amount > 0);
            resourceEmptyImg.gameObject.SetActive(amount <= 0);
        }
    }

    private void Awake()
    {
        // Runs the inspector-assigned resource through the setter so the sprites and text are
        // filled in at load.
        if(resourceAssociated != null)
		    ResourceAssociated = resourceAssociated;
    }
}
