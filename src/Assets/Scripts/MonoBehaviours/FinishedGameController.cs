/*
 * Drives the end-of-level screen. showDefeat and showVictory activate the canvas, swap the victory
 * and defeat artwork and set which buttons show. They then refresh resource counts from the
 * inventory and list the selected level's objectives. Labels come from LanguageManager and are
 * reloaded when it reports a language change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FinishedGameController : MonoBehaviour, LanguageManager.ILanguageChange, IMonoBehaviour
{
    public GameObjectivesController objectivesController;

    [SerializeField]
    private Text levelDataTxt;
    public string LevelDataTxt
    {
        get { return this.levelDataTxt.text; }
        set { this.levelDataTxt.text = value; }
    }

    [SerializeField]
    private Text resourcesGainedTxt;

    [SerializeField]
    private Text objectivesTitleTxt;

    [SerializeField]
    private Text resourcesNotUsedTxt;

    [SerializeField]
    private GameObject ownerCanvas;

    [SerializeField]
    private Image victoryBackgroundImg;

    [SerializeField]
    private Image defeatBackgroundImg;

    [SerializeField]
    private GameObject victoryContainerImg;

    [SerializeField]
    private GameObject defeatContainerImg;

    [SerializeField]
    private Button exitBtn;

    [SerializeField]
    private Button retryBtn;

    [SerializeField]
    private Button nextLevelBtn;

    [SerializeField]
    private RectTransform defeatRetryBtnPosition;

    [SerializeField]
    private List<ObjectiveIndicator> indicators;

    [SerializeField]
    private List<ResourceDisplay> resourcesDisplay;

    [SerializeField]
    private ObjectiveIndicator objectivePrefab;

    [SerializeField]
    private Transform objectivesDescriptionContainer;

    /// <summary>
    /// Fills the labels for the current language right away, then registers to refresh them on
    /// changes.
    /// </summary>
    private void Start()
    {
        this.OnLanguageChanged();
        LanguageManager.Instance.AddObserver(this);
    }

    /// <summary>
    /// A defeat never offers a next level, so the retry button moves to its defeat spot and every
    /// objective indicator is hidden.
    /// </summary>
    public void showDefeat()
    {
        this.ownerCanvas.SetActive(true);    
        
        this.victoryBackgroundImg.enabled = false;
        this.defeatBackgroundImg.enabled = true;
        this.victoryContainerImg.SetActive(false);
        this.defeatContainerImg.SetActive(true);
        
        this.exitBtn.gameObject.SetActive(true);
        this.retryBtn.gameObject.SetActive(true);
        this.hideNextLevelBtn();
        this.indicators.ForEach(obj =>
        {
            obj.gameObject.SetActive(false);
        });

        this.UpdateResourcesAmount();
        this.SetObjectives();
    }

    public void showVictory(bool nextLevelAvailable)
    {        
        this.ownerCanvas.SetActive(true);

        this.defeatBackgroundImg.enabled = false;
        this.victoryBackgroundImg.enabled = true;
        this.defeatContainerImg.SetActive(false);
        this.victoryContainerImg.SetActive(true);
        
        this.exitBtn.gameObject.SetActive(true);
        this.retryBtn.gameObject.SetActive(true);
        if (nextLevelAvailable)
        {
            this.nextLevelBtn.gameObject.SetActive(true);
        }
        else
        {
            this.hideNextLevelBtn();
        }

        int objSize = this.objectivesController.objectives.Count;
        int indiSize = this.indicators.Count;
        // Pairs objectives with indicators by index. With 3 objectives and 5 indicators, 0–2 are
        // filled and 3–4 hidden. With 5 objectives and 3 indicators, 0–2 are filled and the loop
        // breaks at 3, leaving the extra objectives without an indicator.
        for (int i = 0, max = Mathf.Max(objSize, indiSize); i < max; i++)
        {
            if (i < objSize && i < indiSize)
            {
                this.indicators[i].setObjectiveInGame(this.objectivesController.objectives[i]);
            }
            else if (i < indiSize)
            {
                this.indicators[i].gameObject.SetActive(false);
            }
            else
            {
                break;
            }
        }

        this.UpdateResourcesAmount();
        this.SetObjectives();
    }

    /// <summary>
    /// Also copies the anchors and anchored position of defeatRetryBtnPosition onto the retry
    /// button, so it takes the place laid out for when no next-level button shows.
    /// </summary>
    private void hideNextLevelBtn()
    {
        this.nextLevelBtn.gameObject.SetActive(false);
        RectTransform retryRect = this.retryBtn.GetComponent<RectTransform>();
        retryRect.anchorMin = this.defeatRetryBtnPosition.anchorMin;
        retryRect.anchorMax = this.defeatRetryBtnPosition.anchorMax;
        retryRect.anchoredPosition = this.defeatRetryBtnPosition.anchoredPosition;
    }

    /// <summary>
    /// Each display keeps its resource and receives a new ResourceDetail holding the amount the
    /// inventory reports now.
    /// </summary>
    private void UpdateResourcesAmount()
    {
        ResourcesInventory resInv = ResourcesInventory.getResourcesInventory();

        this.resourcesDisplay.ForEach(obj =>
        {
            Resource res = obj.ResourceAssociated.Resource;
            int amountFromHell = resInv.getResourceAmount(res);
            obj.ResourceAssociated = new ResourceDetail(
                res, amountFromHell
            );
        });
    }

    /// <summary>
    /// Creates one indicator per objective of the level selected in LevelLoading, under the
    /// description container. Scale and local position are reset after SetParent, which by default
    /// keeps the world transform.
    /// </summary>
    public void SetObjectives()
    {
        LevelData levelPlayed = LevelLoading.Instance.LevelSelected;
        ObjectiveIndicator tempObj;
        foreach (Objective obj in levelPlayed.Objectives)
        {
            tempObj = Instantiate<ObjectiveIndicator>(this.objectivePrefab);
            tempObj.transform.SetParent(this.objectivesDescriptionContainer);
            tempObj.transform.localScale = Vector3.one;
            tempObj.transform.localPosition = Vector3.zero;
            tempObj.setObjectiveInGame(obj);
        }
    }

    public void OnLanguageChanged()
    {
        Lang lang = LanguageManager.Instance.GetLang();
        this.resourcesGainedTxt.text = lang.getString("FinishedGame_ResourcesGained");
        this.objectivesTitleTxt.text = lang.getString("FinishedGame_ObjectivesTitle");
        this.resourcesNotUsedTxt.text = lang.getString("FinishedGame_ResourcesNotUsed");
    }

    /// <summary>
    /// Uses Unity's overloaded equality, so it returns false once this component has been
    /// destroyed.
    /// </summary>
    public bool exists()
    {
        return this != null;
    }
}
