/*
 * Shows a popup with a unit's stats and attack traits and keeps it up to date. Awake rebuilds the
 * speed, damage and hit-rate bars with ten cells each. Open activates the panel and its mask, then
 * fills them from the unit's current improvement in School, or its minimum one if there is none,
 * with labels in the current language. The stat setters light one cell per point, and the preview
 * setter swaps in a fresh copy of the unit model. Level-up notifications for the shown unit redraw
 * everything.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spriter2UnityDX;

public class UnitInfoController : MonoBehaviour, ImprovementSuscriptor.IUnitImprovement
{
	[SerializeField]
	private SchoolPopUpController schoolPopUp;

	[SerializeField]
	private GameObject mask;

	[SerializeField]
	private Image elementImg;
	[SerializeField]
	private Text hpTxt;

	[SerializeField]
	private GameObject speedContainer;
	/// <summary>
	/// Built lazily on the first Speed set, after Awake has rebuilt the container, so it holds the
	/// ten cells created there. The damage and hit-rate lists follow the same pattern.
	/// </summary>
	private List<AttributeCell> speedAttributes;
	private int speed; //Velocidad
	public SchoolPopUpController SchoolPopUp { get { return schoolPopUp; } }
	public int Speed
	{
		get { return speed; }
		set
		{
			if (speedAttributes == null)
			{
				speedAttributes = new List<AttributeCell>(speedContainer.GetComponentsInChildren<AttributeCell>());
			}
			speed = value;
			SetAttributeValue(speed, speedAttributes);
		}
	}

	[SerializeField]
	private GameObject damageContainer;
	private List<AttributeCell> damageAttributes;
	private int damage; //Daño
	public int Damage
	{
		get { return damage; }
		set
		{
			if (damageAttributes == null)
			{
				damageAttributes = new List<AttributeCell>(damageContainer.GetComponentsInChildren<AttributeCell>());
			}
			damage = value;
			SetAttributeValue(damage, damageAttributes);
		}
	}

	[SerializeField]
	private GameObject hitRateContainer;
	private List<AttributeCell> hitRateAttributes;
	private int hitRate; //Precisión
	public int HitRate
	{
		get { return hitRate; }
		set
		{
			if (hitRateAttributes == null)
			{
				hitRateAttributes = new List<AttributeCell>(hitRateContainer.GetComponentsInChildren<AttributeCell>());
			}
			hitRate = value;
			SetAttributeValue(hitRate, hitRateAttributes);
		}
	}

	[SerializeField]
	private Text specialPowerTxt;
	[SerializeField]
	private Text levelTxt;
	[SerializeField]
	private Text nameTxt;
	[SerializeField]
	private Text speedLblTxt;
	[SerializeField]
	private Text damageLblTxt;
	[SerializeField]
	private Text hitRateLblTxt;
	[SerializeField]
	private Image attackTypeImg;
	[SerializeField]
	private Text friendlyFireLblTxt;
	[SerializeField]
	private Text friendlyFireNoTxt;
	[SerializeField]
	private Text counterAttackTxt;
	[SerializeField]
	private Text counterAttackNoTxt;
	[SerializeField]
	private Text rangeLblTxt;
	[SerializeField]
	private Text rangeNoTxt;
	[SerializeField]
	private Text areaLblTxt;
	[SerializeField]
	private Text areaNoTxt;
	[SerializeField]
	private Text aboutTitleTxt;
	[SerializeField]
	private Text aboutTxt;
	[SerializeField]
	private Transform zombiePreviewContainer;
	[SerializeField]
	private GameObject zombiePreview;
	public GameObject ZombiePreview
	{
		get { return zombiePreview; }
		set
		{
			// The getter returns the instance made here, not the object that was assigned. Any
			// previous preview is destroyed and a copy of the new value is created.
			if (zombiePreview != null)
			{
				Destroy(zombiePreview);
			}

			zombiePreview = Instantiate(value);
			// SetParent keeps the world transform by default, so local position and scale are
			// reset afterwards to place the copy at the container's origin at unit size.
			zombiePreview.transform.SetParent(zombiePreviewContainer.transform);
			zombiePreview.transform.localPosition = Vector3.zero;
			zombiePreview.transform.localScale = Vector3.one;
			EntityRenderer er = zombiePreview.GetComponentInChildren<EntityRenderer>();
			er.SortingLayerName = "GUI";
			er.SortingOrder = 4;
		}
	}

	[SerializeField]
	private Button improveBtn;

	[SerializeField]
	private SlotUnitCreated.BackgroundTypes elementSprites;
	[SerializeField]
	private Sprite meleeAttackSprite;
	[SerializeField]
	private Sprite rangeAttackSprite;
	[SerializeField]
	private Sprite explosiveAttackSprite;

	[SerializeField]
	private Color positiveColor;
	[SerializeField]
	private Color negativeColor;

	[SerializeField]
	private AttributeCell cellPrefab;


	private EntityData entityRelated;

	private void Awake()
	{
		// Each bar gets ten cells, so SetAttributeValue can show at most 10 points.
		FillContainerCells(speedContainer.transform, 10);
		FillContainerCells(damageContainer.transform, 10);
		FillContainerCells(hitRateContainer.transform, 10);
	}

	private void Start()
	{
		ImprovementSuscriptor.Instance.addObserver(this);
	}

	private void FillContainerCells(Transform container, int cellAmount)
	{
		List<Transform> cells = container.getAllChildren(false);
		// DestroyImmediate removes the old cells at once. With the deferred Destroy, they could
		// still be found by GetComponentsInChildren when the stat lists are built in the same
		// frame.
		cells.ForEach(cell => DestroyImmediate(cell.gameObject));
		for (int i = 0; i < cellAmount; i++)
		{
			AttributeCell cellInstance = Instantiate<AttributeCell>(cellPrefab, container);
		}
	}

	private void SetEntity(EntityData entity)
	{
		entityRelated = entity;
		UnitImprovement currentImprovement = School.Instance.getCurrentUnitImprovementByEntity(entity);
		UnitImprovement nextImprovement = School.Instance.getNextUnitImprovementByEntity(entity);
		// A unit with no current improvement is shown with its minimum improvement's stats.
		// nextImprovement keeps its fetched value and later decides whether the improve button is
		// usable.
		if (currentImprovement == null)
		{
			currentImprovement = School.Instance.getMinimunUnitImprovementByEntity(entity);
		}

		Lang currentLang = LanguageManager.Instance.GetLang();

		aboutTitleTxt.text = currentLang.getString("InfoPanel_AboutTitle");
		speedLblTxt.text = currentLang.getString("InfoPanel_Speed");
		damageLblTxt.text = currentLang.getString("InfoPanel_Damage");
		hitRateLblTxt.text = currentLang.getString("InfoPanel_HitRate");
		friendlyFireLblTxt.text = currentLang.getString("InfoPanel_FriendlyFire");
		counterAttackTxt.text = currentLang.getString("InfoPanel_CounterAttack");
		rangeLblTxt.text = currentLang.getString("InfoPanel_Range");
		areaLblTxt.text = currentLang.getString("InfoPanel_Area");

		hpTxt.text = currentLang.getString("InfoPanel_HealthPoints") + ": " + currentImprovement.Life;
		// Only fire, ice and electric have icons; any other element hides the image.
		switch (entity.EntityRelated.Element)
		{
			case Element.FIRE:
				elementImg.sprite = elementSprites.Fire;
				elementImg.enabled = true;
				break;
			case Element.ICE:
				elementImg.sprite = elementSprites.Ice;
				elementImg.enabled = true;
				break;
			case Element.ELECTRIC:
				elementImg.sprite = elementSprites.Lightning;
				elementImg.enabled = true;
				break;
			default:
				elementImg.enabled = false;
				break;
		}

		Speed = (int)currentImprovement.Speed;
		// Damage is shown at one cell per ten points, rounded down by integer division, so 45
		// damage lights 4 cells.
		Damage = currentImprovement.Damage / 10;
		HitRate = (int)currentImprovement.HitRate;
		levelTxt.text = currentImprovement.Level.ToString();
		nameTxt.text = entity.NameToDisplay;
		specialPowerTxt.text = entity.SpecialDescription;
		aboutTxt.text = entity.Description;

		ZombiePreview = entity.PrevisualizationEntity;
		Attack attackConfig = entity.EntityRelated.AttackConfig;
		// Any attack type that is neither melee nor ranged gets the explosive icon.
		attackTypeImg.sprite = attackConfig.Type == AttackType.MELEE ? meleeAttackSprite : (attackConfig.Type==AttackType.RANGED) ? rangeAttackSprite : explosiveAttackSprite;

		// Friendly fire is colored the opposite way to counter-attack: "yes" gets negativeColor
		// here but positiveColor below.
		friendlyFireNoTxt.text = attackConfig.FriendlyFire ? currentLang.getString("yes") : currentLang.getString("no");
		friendlyFireNoTxt.color = attackConfig.FriendlyFire ? negativeColor : positiveColor;

		counterAttackNoTxt.text = attackConfig.HasCounterAttack ? currentLang.getString("yes") : currentLang.getString("no");
		counterAttackNoTxt.color = attackConfig.HasCounterAttack ? positiveColor : negativeColor;

		rangeNoTxt.text = attackConfig.ViewRange.ToString("0");
		rangeNoTxt.color = attackConfig.ViewRange > 0 ? positiveColor : negativeColor;

		// An attack counts as area when it checks both sides or is not limited to a single line,
		// and only then is AttackRange shown. For example, SingleLineRange true with
		// CheckRangeBothSides false shows "no".
		bool hasArea = attackConfig.CheckRangeBothSides || !attackConfig.SingleLineRange;
		areaNoTxt.text = hasArea ? attackConfig.AttackRange.ToString("0") : currentLang.getString("no");
		areaNoTxt.color = hasArea ? positiveColor : negativeColor;

		improveBtn.interactable = nextImprovement != null;
	}

	public void Open(EntityData entity)
	{
		// Activating first makes Awake build the stat cells, if the panel started inactive, before
		// SetEntity's setters collect them.
		gameObject.SetActive(true);
		mask.SetActive(true);
		SetEntity(entity);
	}

	public void Close()
	{
		gameObject.SetActive(false);
		mask.SetActive(false);
		NotificationCenterCS.DefaultCenter.PostNotification(this, "InfoPopupClosed");
	}

	public void OnImproveUnitClick()
	{
		SchoolPopUp.Open();
		SchoolPopUp.SetEntity(entityRelated);
	}

	private void SetAttributeValue(int value, List<AttributeCell> attributeList)
	{
		// Cell i is full when i + 1 <= value, so a value of 3 fills cells 0 to 2 and empties the
		// rest. Values above the cell count fill every cell, and zero or less empties all of them.
		for (int i = 0, count = attributeList.Count; i < count; i++)
		{
			AttributeCell cell = attributeList[i];
			if (i + 1 <= value)
			{
				cell.SetFull();
			}
			else
			{
				cell.SetEmpty();
			}
		}
	}

	#region ImprovementSuscriptor methods implementation
	public void OnUnitSelected(EntityData unitSelected)
	{
	}

	public void OnUnitLeveledUp(EntityData unitLeveledUp)
	{
		// Compares by reference, so only a level-up of the exact EntityData being shown redraws
		// the panel.
		if (unitLeveledUp == entityRelated)
		{
			SetEntity(entityRelated);
		}
	}

	public bool exists()
	{
		// UnityEngine.Object overloads ==, so this is false once the component has been destroyed,
		// even while a C# reference to it is still held.
		return this != null;
	}
	#endregion
}
