/*
 * A selectable unit entry whose toggle reports selection to its UnitSelectedImprovementController.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitImprovementToggleButton : MonoBehaviour {

    public EntityData entityRelated;
    public Toggle toggleBtn;
    public Image icon;
    public Text nameTxt;

    UnitSelectedImprovementController controller;

    public void OnToggle(bool toggle)
    {
        // Only the switch to on is forwarded; the ToggleGroup also turns the previous toggle off,
        // which must not count as a selection.
        if(toggle)
        {
            controller.selectUnit(this);            
        }
    }

    public void setUnitImprovementController(UnitSelectedImprovementController controller)
    {
        this.controller = controller;
        this.toggleBtn.group = controller.GetComponent<ToggleGroup>();
    }
}
