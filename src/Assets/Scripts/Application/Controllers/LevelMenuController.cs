/*
 * The level-selection menu. SelectLevel stores the chosen level name under the "LevelSelected"
 * preference and then fires the transition button. On arrival, the start-menu button is pointed
 * back at this menu. The labels show a localized title and the display name of the region stored
 * under "RegionSelected", which defaults to "GUERRILLA".
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelMenuController : MenuController
{
    [SerializeField]
    TransitionBtn transitionBtn;
    [SerializeField]
    TransitionBtn startMenuTransitionBtn;

    //Textos recogidos del diccionario.
    [SerializeField]
    Text titleTxt;
    [SerializeField]
    Text regionTxt;

    protected override void Start()
    {
        base.Start();

        if(transitionBtn == null)
        {
            // If no button is assigned in the inspector, the first TransitionBtn found on this
            // object or its children is used.
            transitionBtn = GetComponentInChildren<TransitionBtn>();
        }
    }

    public void SelectLevel(string levelName)
    {
        PlayerPrefs.SetString("LevelSelected", levelName);
        transitionBtn.Transition();
    }

    public override void OnTransitionTo(MenuController from)
    {
        base.OnTransitionTo(from);

        // The ToGO setter only takes effect when that button's fixedDirection is false.
        startMenuTransitionBtn.ToGO = this;
    }

    public override void OnLanguageChanged()
    {
        base.OnLanguageChanged();

        Lang lang = LanguageManager.Instance.GetLang();

        string region = PlayerPrefs.GetString("RegionSelected", "GUERRILLA");

        titleTxt.text = lang.getString("LevelSelectionMenu_Title");
        regionTxt.text = lang.getString(RegionController.getDisplayName(RegionController.getKeyRegion(region)));
    }
}
