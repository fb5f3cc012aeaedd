/*
 * Shows the level and a one-line description of the selected general improvement, read from
 * GameProgress. It subscribes to ImprovementSuscriptor in Start. It refreshes when a type is
 * selected and when the selected type levels up, and it hides the panel when None is selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class GeneralImprovementInfo : MonoBehaviour , ImprovementSuscriptor.IGeneralImprovement {
    public Text levelTxt;
    public Text descriptionTxt;

    public GameObject generalImprovementPanel;

    public GeneralImprovementType improvementSelected;

    private GameProgress gameProgress;

    // Use this for initialization
    void Start() {
        ImprovementSuscriptor.Instance.addObserver(this);
        gameProgress = GameProgress.getGameProgress();
        // The first refresh uses the value of improvementSelected set in the Inspector, so the
        // panel starts hidden if that is None.
        updateData();
    }
    
    public void OnImprovementSelected(GeneralImprovementType improvementSelected) {
        this.improvementSelected = improvementSelected;
        updateData();
    }

    public void OnImprovementLeveledUp(GeneralImprovementType improvementLeveledUp) {
        if (improvementLeveledUp == improvementSelected) {
            updateData();
        }
    }

    public bool exists() {
        return this != null;
    }

    public void updateData() {
        // This early return means the None case inside the switch is never reached.
        if (improvementSelected == GeneralImprovementType.None) {
            generalImprovementPanel.SetActive(false);
            return;
        }

        // A type with no case here keeps the previous texts but still shows the panel.
        switch (improvementSelected){
            case GeneralImprovementType.None:
                break;
            case GeneralImprovementType.Autoloot:
                // Autoloot has no levels, only learned or not learned.
                levelTxt.text = gameProgress.hasAutoLoot() ? "Learned" : "Not learned";
                descriptionTxt.text = "Save time looting";
                break;
            case GeneralImprovementType.BreedingLimitLevel:
                levelTxt.text = "Level: " + gameProgress.getBreedingLevel();
                descriptionTxt.text = "Max breeding: " + gameProgress.calcBreedingLimit();
                break;
            case GeneralImprovementType.UnitLimitLevel:
                levelTxt.text = "Level: " + gameProgress.getUnitLimitLevel();
                descriptionTxt.text = "Max units: " + gameProgress.calcUnitLimit();
                break;
            case GeneralImprovementType.SlotAmountBreeding:
                levelTxt.text = "Level: " + gameProgress.getSlotAmountLevel();
                descriptionTxt.text = "Slot amount: " + gameProgress.calcBreedingSlotAmount();
                break;
        }
        generalImprovementPanel.SetActive(true);
    }
}
