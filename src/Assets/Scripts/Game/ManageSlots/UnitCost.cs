using UnityEngine;
using UnityEngine.UI;

public class UnitCost : MonoBehaviour {

    public Text costTxt;
    public Image costIcon;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

    }

    /// <summary>
    /// Shows how much of one resource the entity costs, with that resource's icon.
    /// </summary>
    public void setResourceDetail( ResourceDetail resDet )
    {
        costTxt.text = resDet.Quantity.ToString();
        costIcon.sprite = resDet.Resource.Icon;
    }
}
