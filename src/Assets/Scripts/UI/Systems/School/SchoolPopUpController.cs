/*
 * Shows the level-up popup for one unit and lets the player start studying its next level. Open
 * must run before SetEntity, because activating the object runs Awake, which collects the
 * inventories and resource rows. SetEntity reads the current, next, lowest and highest
 * improvements from School and fills in level, health gain, three dot bars scaled against the
 * highest values, and the resource cost. Study spends the cost and starts the improvement, and
 * Close posts the notification that lets the school slots restore their particles.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SchoolPopUpController : MonoBehaviour, LanguageManager.ILanguageChange, IMonoBehaviour
{
    [SerializeField]
	private EntityData entityRelated;

    [SerializeField]
    private GameObject popupMask;

    [SerializeField]
    private Text titleText;

    [SerializeField]
    private Image icon;

    /// <summary>
    /// Reference layout for the icon: SetEntity copies its sprite and rect onto the icon before
    /// applying the unit's own sprite.
    /// </summary>
    [SerializeField]
    private RectTransform iconRefRectTransform;

    [SerializeField]
    private Text builtTxt;

    [SerializeField]
    private Text maxFromTxt;

    [SerializeField]
    private Image amountBackgroundImg;

    [SerializeField]
    private Sprite MaxBackgroundSprite;

    [SerializeField]
    private Text levelFromTxt;

    [SerializeField]
    private Text levelToTxt;

    [SerializeField]
    private Text hpFromTxt;

    [SerializeField]
    private Text hpToTxt;

    [SerializeField]
    private Text studyTimeTxt;

    [SerializeField]
    private Text studyBtnText;
    
    [SerializeField]
    private GameObject speedContainer;
    
    [SerializeField]
    private Transform speedDotContainer;

    [SerializeField]
    private GameObject damageContainer;

    [SerializeField]
    private Transform damageDotContainer;

    [SerializeField]
    private GameObject aspdContainer;

    [SerializeField]
    private Transform aspdDotContainer;
    
    [SerializeField]
    private Button updateBtn;

    [SerializeField]
    private Canvas messageCanvas;

    [SerializeField]
    private RectTransform resourcesContainer;

    /// <summary>
    /// Collected once in Awake from the resources container's children and reused for every unit
    /// shown.
    /// </summary>
    private List<ResourceForWorkshopController> resources;
    private ResourcesInventory resourcesInventory;
    private bool canStudy;
    private UnitsInventory unitsInventory;
    private UnitImprovement currentImprovement;
    private UnitImprovement nextImprovement;
    /// <summary>
    /// The lowest and highest improvements set the scale for the dot bars and decide whether each
    /// bar is shown at all.
    /// </summary>
    private UnitImprovement startImprovement;
    private UnitImprovement bestImprovement;

	public bool CanStudy
    {
        get
        {
            return this.canStudy;
        }

        // Keeps the study button's interactivity in step with the flag, so UpdateResources only
        // has to set this property.
        set
        {
            this.canStudy = value;
            this.updateBtn.interactable = value;
        }
    }

    void Awake()
    {
        this.unitsInventory = UnitsInventory.getUnitsInventory();
        this.resourcesInventory = ResourcesInventory.getResourcesInventory();
        // Only resource rows present under the container at Awake time are tracked.
        this.resources = new List<ResourceForWorkshopController>(this.resourcesContainer.GetComponentsInChildren<ResourceForWorkshopController>());
        // Fills the static labels once at start-up.
        OnLanguageChanged();
    }

    public void SetEntity(EntityData entityData)
    {
        this.entityRelated = entityData;

        // The reference sprite and rect are applied first, so the unit sprite is then fitted
        // inside the same box with its proportions kept.
        this.icon.sprite = this.iconRefRectTransform.GetComponent<Image>().sprite;
        GUIUtils.copyRectTransform(iconRefRectTransform, icon.rectTransform);
		GUIUtils.changeSpriteKeepingProportions(icon, this.entityRelated.Icon.IconIdle);

        UnitDetail unitDetail = this.unitsInventory.getUnitDetailFor(entityData);
        UnitDetail playerUnitDetail = this.unitsInventory.getUnitDetailFor(entityData);
        // nextImprovement is read without a null check below, so this is only reached for units
        // that still have a level to study; the slot disables its buttons for maxed units.
        this.currentImprovement = School.Instance.getCurrentUnitImprovementByEntity(entityData);
        this.nextImprovement = School.Instance.getNextUnitImprovementByEntity(entityData);
        this.bestImprovement = School.Instance.getMaximunUnitImprovementByEntity(entityData);
        this.startImprovement = School.Instance.getMinimunUnitImprovementByEntity(entityData);

        GeneralImprovementCost cost = this.nextImprovement.Cost;

        this.levelFromTxt.text = this.currentImprovement.Level.ToString();
        this.levelToTxt.text = this.nextImprovement.Level.ToString();

		Lang lang = LanguageManager.Instance.GetLang();
        this.hpFromTxt.text = lang.getString("InfoPanel_HealthPoints") + ": " + this.currentImprovement.Life.ToString();

        // Only a gain is shown: going from 120 to 150 HP shows "+30", while an equal or lower
        // value leaves the label empty.
        int hpDiff = this.nextImprovement.Life - this.currentImprovement.Life;
        this.hpToTxt.text = hpDiff > 0 ? ("+" + hpDiff.ToString()) : string.Empty;
        
        //Setting speed dots
        LevelDotController dotController;
        int maxDots = speedDotContainer.childCount;
        float maxSpeed = bestImprovement.Speed;
        float currentSpeed = currentImprovement.Speed;
        float nextSpeed = nextImprovement.Speed;
        float startSpeed = startImprovement.Speed;

        // Dots are truncated toward zero. With 5 dots, max speed 10, current 4 and next 6: current
        // gets (int)2.0 = 2 full dots, next gets 3, so dot 3 is marked next and dots 4 and 5 stay
        // empty.
        int dotsForCurrent = (int)(currentSpeed / maxSpeed * maxDots);
        int dotsForNext = (int)(nextSpeed / maxSpeed * maxDots);
        // A stat that starts at its maximum never changes between levels, so its whole bar is
        // hidden.
        if (startSpeed == maxSpeed)
        {
            speedContainer.SetActive(false);
        }
        else
        {
            speedContainer.SetActive(true);

            for (int i = 0; i < maxDots; i++)
            {
                dotController = speedDotContainer.GetChild(i).GetComponent<LevelDotController>();
                // A dot's one-based position is compared against both counts, so full dots take
                // precedence and next dots only fill the gap up to the next level's count.
                if (i + 1 <= dotsForCurrent)
                {
                    dotController.SetFull();
                }
                else if (i + 1 <= dotsForNext)
                {
                    dotController.SetNext();
                }
                else
                {
                    dotController.SetEmpty();
                }
            }
        }

        //Setting damage dots
        maxDots = damageDotContainer.childCount;
        int maxDamage = bestImprovement.Damage;
        int currentDamage = currentImprovement.Damage;
        int nextDamage = nextImprovement.Damage;
        int startDamage = startImprovement.Damage;

        // The integers are cast to float before dividing; otherwise 30 / 100 would give 0 and
        // every damage dot would be empty until the maximum was reached.
        dotsForCurrent = (int)((float)currentDamage / (float)maxDamage * maxDots);
        dotsForNext = (int)((float)nextDamage / (float)maxDamage * maxDots);
        if (startDamage == maxDamage)
        {
            damageContainer.SetActive(false);
        }
        else
        {
            damageContainer.SetActive(true);
            for (int i = 0; i < maxDots; i++)
            {
                dotController = damageDotContainer.GetChild(i).GetComponent<LevelDotController>();
                if (i + 1 <= dotsForCurrent)
                {
                    dotController.SetFull();
                }
                else if (i + 1 <= dotsForNext)
                {
                    dotController.SetNext();
                }
                else
                {
                    dotController.SetEmpty();
                }
            }
        }

        //Setting hit rate dots (aspd)
        maxDots = aspdDotContainer.childCount;
        float maxHitRate = bestImprovement.HitRate;
        float currentHitRate = currentImprovement.HitRate;
        float nextHitRate = nextImprovement.HitRate;
        float startHitRate = startImprovement.HitRate;

        // The same scaling as for speed: each bar's dot count comes from its own container's child
        // count.
        dotsForCurrent = (int)(currentHitRate / maxHitRate * maxDots);
        dotsForNext = (int)(nextHitRate / maxHitRate * maxDots);
        if (startHitRate == maxHitRate)
        {
            this.aspdContainer.SetActive(false);
        }
        else
        {
            this.aspdContainer.SetActive(true);

            for (int i = 0; i < maxDots; i++)
            {
                dotController = aspdDotContainer.GetChild(i).GetComponent<LevelDotController>();
                if (i + 1 <= dotsForCurrent)
                {
                    dotController.SetFull();
                }
                else if (i + 1 <= dotsForNext)
                {
                    dotController.SetNext();
                }
                else
                {
                    dotController.SetEmpty();
                }
            }
        }

        // The cost rows and the study button are refreshed last, against the improvement just
        // loaded.
        this.UpdateResources();
    }

	public void Open()
	{

		this.gameObject.SetActive(true);
		this.popupMask.SetActive(true);
	}
	
	public void Close()
	{
		this.gameObject.SetActive(false);
		this.popupMask.SetActive(false);
        // Posted after hiding, so slots waiting for this notification restore their maxed
        // particles once the popup is gone.
        NotificationCenterCS.DefaultCenter.PostNotification(this, "InfoPopupClosed");
    }

	private void UpdateResources()
    {
        Resource resourceRelated;
        ResourceDetail resourceDetail;
        bool canStudy = true;

        // If the cost includes any currency, only currency rows are shown, but non-currency
        // requirements still count toward canStudy while hidden. Without currency, the
        // non-currency rows are shown, and the currency rows are hidden and not checked.
        if(this.nextImprovement.Cost.ResourceDetails.Find(res => res.Resource.IsCurrency) != null)
        {
            foreach (ResourceForWorkshopController resource in this.resources)
            {
                resourceRelated = resource.ResourceRelated;
                if (!resourceRelated.IsCurrency)
                {
                    resourceDetail = this.nextImprovement.Cost.ResourceDetails.Find(obj => obj.Resource == resourceRelated);
                    // A resource missing from the cost requires 0, so it passes the check whenever
                    // its balance is not negative.
                    resource.Required = (resourceDetail != null) ? resourceDetail.Quantity : 0;
                    resource.Balance = this.resourcesInventory.getResourceAmount(resourceRelated);
                    resource.gameObject.SetActive(false);
                    // The &= accumulates across all checked rows, so a single short resource
                    // disables studying.
                    canStudy &= resource.Balance >= resource.Required;
                }
                else
                {
                    resourceDetail = this.nextImprovement.Cost.ResourceDetails.Find(obj => obj.Resource == resourceRelated);
                    resource.Required = (resourceDetail != null) ? resourceDetail.Quantity : 0;
                    resource.Balance = this.resourcesInventory.getResourceAmount(resourceRelated);
                    resource.gameObject.SetActive(true);
                    canStudy &= resource.Balance >= resource.Required;
                }
            }
        }
        else
        {
            foreach (ResourceForWorkshopController resource in this.resources)
            {
                resourceRelated = resource.ResourceRelated;
                if (!resourceRelated.IsCurrency)
                {
                    resourceDetail = this.nextImprovement.Cost.ResourceDetails.Find(obj => obj.Resource == resourceRelated);
                    resource.Required = (resourceDetail != null) ? resourceDetail.Quantity : 0;
                    resource.Balance = this.resourcesInventory.getResourceAmount(resourceRelated);
                    resource.gameObject.SetActive(true);
                    canStudy &= resource.Balance >= resource.Required;
                }
                else
                {
                    resource.gameObject.SetActive(false);
                }
            }
        }

        this.CanStudy = canStudy;
    }

    public void Study()
    {
        Lang lang = LanguageManager.Instance.GetLang();

        // A Progress of 1 or more means this level is already studied, so a message is shown and
        // the popup closes without spending anything.
        if (nextImprovement.Progress >= 1)
        {
            ShowMessage.createMessage(lang.getString("School_ImpFinished"), messageCanvas);
            Close();
            return;
        }

        // When the resources fall short, nothing happens and the popup stays open; the button is
        // normally disabled in that case through CanStudy.
        if (CanStudy)
        {
            // The cost is deducted before the improvement is started.
            this.resourcesInventory.buy(this.nextImprovement);
            GameProgress.getGameProgress().startImprovement(this.nextImprovement);
            this.Close();
        }

    }

	public void GetInfo()
	{
		MasterMenuController.Instance.InfoController.Open(this.entityRelated);
	}
	
	public void OnLanguageChanged()
	{
		Lang lang = LanguageManager.Instance.GetLang();
		this.titleText.text = lang.getString("School_LevelUp_Title");
		this.studyBtnText.text = lang.getString("School_LevelUp_Study");
	}

    public bool exists()
    {
        return this != null;
    }
}
