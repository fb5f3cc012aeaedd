/*
 * Breeding menu screen that refreshes the list of units being created each time it is shown, and
 * reloads its title text from the current Lang when the language changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class BreedingMenuController : MenuController
{

    [SerializeField]
    private Text titleTxt;

    [SerializeField]
    private SlotBuildingController2 slotBuildingController;

    public override void OnTransitionTo(MenuController from)
    {
        base.OnTransitionTo(from);
        this.slotBuildingController.UpdateUnitsBeingCreated();
    }

    public override void OnLanguageChanged()
    {
        base.OnLanguageChanged();
        Lang lang = LanguageManager.Instance.GetLang();
        this.titleTxt.text = lang.getString("Breeding_Title");
    }
}
