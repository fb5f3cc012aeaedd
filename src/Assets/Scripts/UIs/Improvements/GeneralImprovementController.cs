/*
 * Drives the panel where units are invested into the selected general improvement.
 * selectImprovement is called by the toggle buttons. It stores the type, clears the invest panel,
 * refreshes, and broadcasts through ImprovementSuscriptor, which also calls this controller's own
 * OnImprovementSelected. While a type other than None is selected, Update calls updateData every
 * frame. If GameProgress has no entry, updateData shows the "no more improvements" panel.
 * Otherwise it shows the time left and progress only when every InvestUnitPanel's cost has reached
 * its minimum.
 */
using UnityEngine;
using UnityEngine.UI;

public class GeneralImprovementController : MonoBehaviour, UnitSuscriptor.IUnitCreationFinished, UnitSuscriptor.IUnitRemoved, ImprovementSuscriptor.IGeneralImprovement {

    public Transform investPanel;
    public GameObject progressPanel;
    public GameObject noMoreImprovementsPanel;
    public Text secondsLeftTxt;
    public Image progressBarFill;

    /// <summary>
    /// None means nothing is selected, and Update then skips refreshing.
    /// </summary>
    public GeneralImprovementType improvementSelected;

    public UnitsInventory inventory;

    public InvestUnitPanel investUnitPanelPrefab;

    private GameProgress gameProgress;

    private Canvas messageCanvas;

	// Use this for initialization
	void Start () {
        UnitSuscriptor.Instance.addObserver((UnitSuscriptor.IUnitCreationFinished)this);
        UnitSuscriptor.Instance.addObserver((UnitSuscriptor.IUnitRemoved)this);

        ImprovementSuscriptor.Instance.addObserver(this);
        gameProgress = GameProgress.getGameProgress();
        
        inventory = UnitsInventory.getUnitsInventory();

        // Looked up by name, so a GameObject named "Canvas Messages" with a Canvas must exist when
        // Start runs, or GetComponent is called on null.
        messageCanvas = GameObject.Find("Canvas Messages").GetComponent<Canvas>();
    }
	
	// Update is called once per frame
	void Update () {
        if(improvementSelected != GeneralImprovementType.None) {
            updateData();
        }
	}

    public void OnUnitCreationFinished(EntityData entityData, int amount) {
    }

    public void OnUnitRemoved(EntityData entityData) {
    }

    public bool exists() {
        return this != null;
    }

    public void OnImprovementSelected(GeneralImprovementType improvementSelected) {
        // Also reached from selectImprovement, because this controller is registered with
        // ImprovementSuscriptor and receives its own broadcast.
        this.improvementSelected = improvementSelected;
        createInvestButtons();
        updateData();
    }

    public void OnImprovementLeveledUp(GeneralImprovementType improvementLeveledUp) {
        if(improvementLeveledUp == improvementSelected) {
            updateData();
        }
    }

    private void createInvestButtons() {
        GeneralImprovement improvementRelated = gameProgress.getProgressFor(improvementSelected);
        if(improvementRelated != null) {
            GeneralImprovementCost improvementCost = improvementRelated.Cost;
            cleanExistingButtons();
        }
    }

    private void updateData() {
        // A null result is treated as the improvement having no further level to reach.
        GeneralImprovement improvementRelated = gameProgress.getProgressFor(improvementSelected);
        if (improvementRelated == null) {
            showNoMoreImprovements();
        }
        else {
            hideNoMoreImprovements();

            GeneralImprovementCost improvementCost = improvementRelated.Cost;
            UnitDetail unitInInventory;
            UnitImprovementCost cost;

            // Starts true and is ANDed with each panel's state; with no children in investPanel it
            // stays true and the progress bar is shown.
            bool minReached = true;

            foreach (Transform panelTran in investPanel)
            {
                // Each child of investPanel must carry an InvestUnitPanel, or panel is null and
                // the next line throws.
                InvestUnitPanel panel = panelTran.GetComponent<InvestUnitPanel>();
                unitInInventory = inventory.getUnitDetailFor(panel.EntitySelected);
                cost = panel.ImprovementCost;
                minReached &= cost.isMinReached();
                // Only costs that met their minimum advance their progress.
                if (cost.isMinReached())
                {
                    cost.updateProgress();
                }
            }
            
            if (!minReached)
                hideProgress();
            else
            {
                progressPanel.SetActive(true);
                // Example: a TimeLeft of 12.3 is rounded up to 13 seconds before formatting, so a
                // fraction of a second never shows as zero.
                secondsLeftTxt.text = "Time left: " + StringUtils.parseTime(Mathf.Ceil(improvementRelated.TimeLeft));
                progressBarFill.fillAmount = improvementRelated.Progress;
            }
        }
    }

    private void hideProgress() {
        progressPanel.SetActive(false);
        secondsLeftTxt.text = string.Empty;
    }

    public void selectImprovement(GeneralImprovementType generalImprovement) {
        this.improvementSelected = generalImprovement;
        cleanExistingButtons();
        updateData();
        ImprovementSuscriptor.Instance.postSelectedNotification(improvementSelected);
    }

    private void showNoMoreImprovements() {
        investPanel.gameObject.SetActive(false);
        hideProgress();
        noMoreImprovementsPanel.SetActive(true);
    }

    private void hideNoMoreImprovements() {
        investPanel.gameObject.SetActive(true);
        noMoreImprovementsPanel.SetActive(false);
    }

    /// <summary>
    /// Unity applies Destroy at the end of the frame, so an updateData call in the same frame still
    /// enumerates these children.
    /// </summary>
    public void cleanExistingButtons() {
        foreach (Transform child in investPanel) {
            Destroy(child.gameObject);
        }
    }
}
