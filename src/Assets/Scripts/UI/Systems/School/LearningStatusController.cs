/*
 * Drives one slot of the school screen for a single unit, showing it as empty, locked, idle,
 * learning or at its maximum level. Start and the improvement, selection and language callbacks
 * all lead to UpdateData. UpdateData asks UnitLocks and School for the unit's state, then rebuilds
 * the slot through SetLocked or the UpdateData overload. While an improvement is in progress,
 * Update counts it down every frame and rebuilds the slot when the time runs out. Opening a popup
 * hides the particle effect on every maxed slot, and it is shown again when the popup reports that
 * it closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class LearningStatusController : MonoBehaviour, ImprovementSuscriptor.IUnitImprovement, LanguageManager.ILanguageChange, IMonoBehaviour
{
    /// <summary>
    /// When left unset in the inspector, the slot stays an empty placeholder and never subscribes
    /// to improvement events.
    /// </summary>
    [SerializeField] private EntityData entityRelated;
    /// <summary>
    /// Reassigned at runtime to the Button on whichever element container is active, so the
    /// inspector value only matters until the first rebuild.
    /// </summary>
    [SerializeField] private Button improveBtn;
	[SerializeField] private Button infoBtn;
    [SerializeField] private Button cancelBtn;
    /// <summary>
    /// Reassigned to the active element container by SetLocked and the UpdateData overload.
    /// </summary>
    [SerializeField] private Image backgroundImg;
    [SerializeField] private Image icon;
    [SerializeField] private Text levelTxt;
    [SerializeField] private Text timeLeftTxt;
    [SerializeField] private Text commingTxt;
    [SerializeField] private Text statusTxt;
    [SerializeField] private GameObject statusContainer;
    [SerializeField] private Image lockedImg;
    [SerializeField] private SchoolPopUpController schoolPopup;
    [SerializeField] private Image neutralContainerImg;
    [SerializeField] private Image fireContainerImg;
    [SerializeField] private Image iceContainerImg;
    [SerializeField] private Image electricContainerImg;
    [SerializeField] private GameObject unitMaxedParticlePrefab;
    /// <summary>
    /// Created once, the first time the slot is shown as maxed, and kept as a child of the icon;
    /// ShowMaximizedUnits and HideMaximizedUnits use a non-null value to recognise maxed slots.
    /// </summary>
    private GameObject unitMaxedParticleInstance;

    private float timeLeft;
    [SerializeField]
    private bool locked;
    private UnitImprovement currentUnitImprovement;
    /// <summary>
    /// Holds the improvement in progress if there is one, otherwise the next one to study; null
    /// once the unit has no further level.
    /// </summary>
    private UnitImprovement nextUnitImprovement;

    public EntityData EntityRelated
    {
        get
        {
            return entityRelated;
        }
    }

    public float TimeLeft
    {
        get
        {
            return timeLeft;
        }
        set
        {
            timeLeft = value;
            timeLeftTxt.text = StringUtils.parseTime(Mathf.Ceil(timeLeft));
        }
    }

    public bool Locked
    {
        get
        {
            return locked;
        }
    }

    void Start()
    {
        // An empty slot only gets the placeholder look; the language observer below is registered
        // in both cases.
        if (this.EntityRelated == null)
        {
            this.SetEmpty();
        }
        else
        {
            this.UpdateData();
            ImprovementSuscriptor.Instance.addObserver(this);
        }

        this.OnLanguageChanged();
        LanguageManager.Instance.AddObserver(this);
    }

	void Update()
	{
        // Only an improvement in progress ticks; an idle or maxed slot does no work per frame.
        if (nextUnitImprovement != null && nextUnitImprovement.isInProgress())
        {
            nextUnitImprovement.updateProgress();
            TimeLeft = nextUnitImprovement.TimeLeft;
            // Once the countdown reaches zero, UpdateData queries School again, so the slot moves
            // on to its next state without waiting for an event.
            if (TimeLeft <= 0)
            {
                this.UpdateData();
            }
        }
	}

    /// <summary>
    /// The empty look always uses the neutral container, whatever element the slot would have, and
    /// leaves its button disabled so the placeholder cannot be clicked.
    /// </summary>
    public void SetEmpty()
    {
        this.neutralContainerImg.gameObject.SetActive(true);
        improveBtn = this.neutralContainerImg.GetComponent<Button>();
        this.electricContainerImg.gameObject.SetActive(false);
        this.fireContainerImg.gameObject.SetActive(false);
        this.iceContainerImg.gameObject.SetActive(false);

        this.icon.enabled = false;
        this.lockedImg.enabled = false;
        this.commingTxt.enabled = true;
        this.levelTxt.text = string.Empty;
        this.timeLeftTxt.enabled = false;
        statusContainer.SetActive(false);
        this.icon.enabled = false;
        cancelBtn.gameObject.SetActive(false);
        infoBtn.gameObject.SetActive(false);

        this.improveBtn.interactable = false;
    }

    private void UpdateData()
    {
		if(this.EntityRelated == null)
		{
			return;
		}

        // The lock check comes first, so a locked unit never shows its level or improvement state.
        bool unitLocked = UnitLocks.getUnitLocks().isLocked(this.EntityRelated);
        if (unitLocked)
        {
            this.SetLocked();
        }
        else
        {
            // An improvement already running takes priority over the next one available; if
            // nothing is running, the next improvement is used, and a null result means the unit
            // is maxed.
            nextUnitImprovement = School.Instance.getUnitImprovementInProgressByEntity(this.EntityRelated);
            if (nextUnitImprovement != null)
            {
                UpdateData(nextUnitImprovement);
            }
            else
            {
                nextUnitImprovement = School.Instance.getNextUnitImprovementByEntity(this.EntityRelated);
                UpdateData(nextUnitImprovement);
            }
        }
    }

    private void SetLocked()
    {
		levelTxt.text = string.Empty;
		this.neutralContainerImg.gameObject.SetActive(false);
		this.electricContainerImg.gameObject.SetActive(false);
		this.fireContainerImg.gameObject.SetActive(false);
		this.iceContainerImg.gameObject.SetActive(false);
        // Only the container matching the unit's element is re-enabled. For an element outside
        // these four, all containers stay hidden and improveBtn keeps its previous value.
        switch (this.EntityRelated.EntityRelated.Element)
        {
            case Element.NEUTRAL:
                this.improveBtn = this.neutralContainerImg.GetComponent<Button>();
                this.backgroundImg = neutralContainerImg;
                this.neutralContainerImg.gameObject.SetActive(true);
                break;
            case Element.ELECTRIC:
                this.improveBtn = this.electricContainerImg.GetComponent<Button>();
				this.backgroundImg = electricContainerImg;
				this.electricContainerImg.gameObject.SetActive(true);
                break;
            case Element.FIRE:
                this.improveBtn = this.fireContainerImg.GetComponent<Button>();
				this.backgroundImg = fireContainerImg;
				this.fireContainerImg.gameObject.SetActive(true);
                break;
            case Element.ICE:
                this.improveBtn = this.iceContainerImg.GetComponent<Button>();
				this.backgroundImg = iceContainerImg;
				this.iceContainerImg.gameObject.SetActive(true);
                break;
        }

		timeLeftTxt.text = string.Empty;
		
		Lang lang = LanguageManager.Instance.GetLang();
		statusTxt.text = lang.getString("School_Status_Locked");

		this.icon.enabled = false;

        // All four element buttons are disabled, not just the active one, so none of them can open
        // the level-up popup for a locked unit.
        this.fireContainerImg.GetComponent<Button>().interactable = false;
        this.electricContainerImg.GetComponent<Button>().interactable = false;
        this.iceContainerImg.GetComponent<Button>().interactable = false;
        this.neutralContainerImg.GetComponent<Button>().interactable = false;

        this.lockedImg.enabled = true;
        this.locked = true;
        // Registers this slot for the popup-closed notification, which calls InfoPopupClosed so
        // that maxed particles come back after the info popup shuts.
        NotificationCenterCS.DefaultCenter.AddObserver(this, "InfoPopupClosed");
        cancelBtn.gameObject.SetActive(false);
        infoBtn.gameObject.SetActive(true);
    }

    /// <summary>
    /// The parameter shadows the field of the same name; callers pass the field's value, so the
    /// null test below decides between maxed, learning and idle.
    /// </summary>
    private void UpdateData(UnitImprovement nextUnitImprovement)
    {
        Lang lang = LanguageManager.Instance.GetLang();
        this.currentUnitImprovement = School.Instance.getCurrentUnitImprovementByEntity(this.EntityRelated);
        // The level shown is always the current level, not the level being studied.
        this.levelTxt.text = "Lv: " + this.currentUnitImprovement.Level;
        this.neutralContainerImg.gameObject.SetActive(false);
        this.electricContainerImg.gameObject.SetActive(false);
        this.fireContainerImg.gameObject.SetActive(false);
        this.iceContainerImg.gameObject.SetActive(false);
        switch (this.EntityRelated.EntityRelated.Element)
        {
            case Element.NEUTRAL:
                this.improveBtn = this.neutralContainerImg.GetComponent<Button>();
                this.backgroundImg = neutralContainerImg;
                this.neutralContainerImg.gameObject.SetActive(true);
                break;
            case Element.ELECTRIC:
                this.improveBtn = this.electricContainerImg.GetComponent<Button>();
                this.backgroundImg = electricContainerImg;
                this.electricContainerImg.gameObject.SetActive(true);
                break;
            case Element.FIRE:
                this.improveBtn = this.fireContainerImg.GetComponent<Button>();
                this.backgroundImg = fireContainerImg;
                this.fireContainerImg.gameObject.SetActive(true);
                break;
            case Element.ICE:
                this.improveBtn = this.iceContainerImg.GetComponent<Button>();
                this.backgroundImg = iceContainerImg;
                this.iceContainerImg.gameObject.SetActive(true);
                break;
        }

        // Resetting sorting and interactivity here undoes what the maxed branch sets on an earlier
        // call, so a slot rebuilt after leaving that state does not keep it.
        this.icon.GetComponent<Canvas>().overrideSorting = false;
        this.improveBtn.interactable = true;
        this.locked = false;

        if (nextUnitImprovement == null)
        {
            this.timeLeftTxt.text = string.Empty;
            this.statusTxt.text = lang.getString("School_Status_Maxed");

            // Only a maxed icon overrides sorting; HideMaximizedUnits and ShowMaximizedUnits
            // toggle this flag together with the particle.
            this.icon.GetComponent<Canvas>().overrideSorting = true;
            this.icon.enabled = true;
            icon.GetComponent<Button>().interactable = false;
            this.fireContainerImg.GetComponent<Button>().interactable = false;
            this.electricContainerImg.GetComponent<Button>().interactable = false;
            this.iceContainerImg.GetComponent<Button>().interactable = false;
            this.neutralContainerImg.GetComponent<Button>().interactable = false;
            this.lockedImg.enabled = false;
            // Maxed is reported as locked as well, because the slot can no longer be improved, but
            // the padlock image stays hidden.
            this.locked = true;
			
            // The null check keeps repeated rebuilds from stacking extra particle instances on the
            // same icon.
            if (unitMaxedParticleInstance == null)
            {
                unitMaxedParticleInstance = Instantiate(unitMaxedParticlePrefab, this.icon.transform, false);
                // Parented without keeping world position, then moved 10 units along negative z
                // from the icon's position.
                unitMaxedParticleInstance.transform.position -= Vector3.forward * 10;
            }
            NotificationCenterCS.DefaultCenter.AddObserver(this, "InfoPopupClosed");
			cancelBtn.gameObject.SetActive(false);
			infoBtn.gameObject.SetActive(true);
        }
        else if (nextUnitImprovement.isInProgress())
		{
            // Going through the TimeLeft setter also fills in the countdown label straight away,
            // before the first Update tick.
            this.TimeLeft = nextUnitImprovement.TimeLeft;
            this.statusTxt.text = lang.getString("School_Status_Learning");

            this.icon.enabled = true;
			this.lockedImg.enabled = false;
			// Cancel is offered only while learning; the other states show the info button
			// instead.
			cancelBtn.gameObject.SetActive(true);
			infoBtn.gameObject.SetActive(false);
		}
		else
		{
            this.timeLeftTxt.text = string.Empty;
            this.statusTxt.text = lang.getString("School_Status_Idle");

            this.icon.enabled = true;
			this.lockedImg.enabled = false;
			cancelBtn.gameObject.SetActive(false);
			infoBtn.gameObject.SetActive(true);
		}
    }
	/// <summary>
	/// Hiding the particles on all slots keeps them off while the popup is open. Open runs before
	/// SetEntity so that the popup object is active, and its Awake has initialised the inventories
	/// SetEntity relies on.
	/// </summary>
	public void OnImprovementClicked()
	{
        this.HideMaximizedUnits();
        this.schoolPopup.Open();
        this.schoolPopup.SetEntity(EntityRelated);
	}

    /// <summary>
    /// Called by name through the notification registered in SetLocked and the maxed branch, and
    /// posted by the level-up popup when it closes.
    /// </summary>
    public void InfoPopupClosed()
    {
        ShowMaximizedUnits();
    }

    /// <summary>
    /// Acts on every active slot in the scene, not just this one; slots without a particle instance
    /// have never been maxed and are skipped.
    /// </summary>
    public void ShowMaximizedUnits()
    {
        LearningStatusController[] learningStatusControllers = FindObjectsOfType<LearningStatusController>();
        foreach(LearningStatusController learningStatusController in learningStatusControllers)
        {
            if (learningStatusController.unitMaxedParticleInstance != null)
            {
                learningStatusController.unitMaxedParticleInstance.SetActive(true);
                learningStatusController.icon.GetComponent<Canvas>().overrideSorting = true;
            }
        }
    }

    public void HideMaximizedUnits()
    {
        LearningStatusController[] learningStatusControllers = FindObjectsOfType<LearningStatusController>();
        foreach (LearningStatusController learningStatusController in learningStatusControllers)
        {
            if (learningStatusController.unitMaxedParticleInstance != null)
            {
                learningStatusController.unitMaxedParticleInstance.SetActive(false);
                learningStatusController.icon.GetComponent<Canvas>().overrideSorting = false;
            }
        }
    }

    public void Cancel()
    {
        // Only an improvement in progress can be cancelled. After reset, UpdateData reads the
        // state back from School so that the slot shows it as idle or next.
        if (nextUnitImprovement != null && nextUnitImprovement.isInProgress())
        {
            nextUnitImprovement.reset();
            var unitsInventory = UnitsInventory.getUnitsInventory();
            this.UpdateData();
        }
    }

    public void GetInfo()
    {
		this.HideMaximizedUnits();
		MasterMenuController.Instance.InfoController.Open(this.EntityRelated);
    }

    /// <summary>
    /// Events for other units are ignored by comparing references to this slot's entity.
    /// </summary>
    public void OnUnitSelected(EntityData unitSelected) { if (unitSelected == EntityRelated) UpdateData(); }

    public void OnUnitLeveledUp(EntityData unitLeveledUp)
    {
        if (unitLeveledUp == EntityRelated)
        {
            UpdateData();
        }
    }

    public bool exists()
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so this
        // reports false once the slot has been destroyed.
        return this != null;
    }

    /// <summary>
    /// Chooses the status text by the same rules UpdateData uses: a locked unit first, then null
    /// for maxed, then learning versus idle. The status text is re-translated without rebuilding
    /// the whole slot.
    /// </summary>
    public void OnLanguageChanged()
    {
        Lang lang = LanguageManager.Instance.GetLang();
        commingTxt.text = lang.getString("coming");
		if(this.EntityRelated != null && UnitLocks.getUnitLocks().isLocked(this.EntityRelated))
		{
			statusTxt.text = lang.getString("School_Status_Locked");
		}
		else if (this.nextUnitImprovement == null)
		{
			statusTxt.text = lang.getString("School_Status_Maxed");
		}
		else
		{
			if(this.nextUnitImprovement.isInProgress())
			{
				statusTxt.text = lang.getString("School_Status_Learning");
			}
			else
			{
				statusTxt.text = lang.getString("School_Status_Idle");
			}
		}
    }
}
