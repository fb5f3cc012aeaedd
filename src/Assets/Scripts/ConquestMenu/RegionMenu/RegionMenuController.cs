/*
 * Saves the chosen region name under the "RegionSelected" player preference, then fires the
 * transition button.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegionMenuController : MenuController
{

    [SerializeField]
    TransitionBtn transitionBtn;

    protected override void Start()
    {
        base.Start();
        // Falls back to the first TransitionBtn found among the children when none is assigned.
        if (transitionBtn == null)
        {
            transitionBtn = GetComponentInChildren<TransitionBtn>();
        }
    }

    public void SelectRegion(string regionName)
    {   // Save region to load next menu
        PlayerPrefs.SetString("RegionSelected", regionName);
        transitionBtn.Transition();
    }

    public override void OnLanguageChanged()
    {
        base.OnLanguageChanged();
    }
}
