/*
 * One resource row in the main menu. setResource fills the icon, name and amount text from a
 * Resource or a ResourceDetail. The Amount setter keeps the stored amount and its text in sync.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourceInMM : MonoBehaviour {
    public Image resourceIcon;
    public Text nameTxt;
    public Text amountTxt;

    [SerializeField] private int amount;
    private Resource resourceRelated;

    public int Amount { //This is just a convenient way to keep this txt updated for me
        get {
            return amount;
        }
        set {
            amount = value;
            amountTxt.text = amount.ToString();
        }
    }

    public Resource ResourceRelated {
        get {
            return this.resourceRelated;
        }
    }

    public void setResource(ResourceDetail resDet) {
        this.setResource(resDet.Resource, resDet.Quantity);
    }

    /// <summary>
    /// amount defaults to 0, so a call with only a Resource shows 0.
    /// </summary>
    public void setResource(Resource resource, int amount = 0) {
        this.resourceIcon.sprite = resource.Icon;
        this.nameTxt.text = resource.NameToDisplay;
        this.amountTxt.text = amount.ToString();
        this.resourceRelated = resource;
    }
}
