/*
 * Drives the popup where the player picks how many units of one entity to breed. SetEntity fills
 * in the icon, level, health and the built count against the breeding limit, and sets a starting
 * amount capped by free room and affordable resources when buying is allowed. Each change to
 * UnitsToBuild, from SetEntity or the plus and minus buttons, rewrites the amount and time texts
 * and recolours the resource rows. Breed spends the resources, queues the units and closes the
 * popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BreedingPopUpController : MonoBehaviour, LanguageManager.ILanguageChange, IMonoBehaviour {
	[SerializeField]
	EntityData entityRelated;

	[SerializeField]
	GameObject popupMask;

	[SerializeField]
	Image icon;
	[SerializeField]
	RectTransform iconRefRectTransform;
	[SerializeField]
	Text builtTxt;
	[SerializeField]
	Text MaxTxt;
	[SerializeField]
	Image amountBackgroundImg;
	[SerializeField]
	Sprite MaxBackgroundSprite;
	[SerializeField]
	Text levelTxt;
	[SerializeField]
	Text titleTxt;
	[SerializeField]
	Text hpTxt;
	[SerializeField]
	Text buildAmountTxt;
	[SerializeField]
	Text buildTimeTxt;
	[SerializeField]
	Button plusBtn;
	[SerializeField]
	Button minusBtn;
	[SerializeField]
	Button breedBtn;
	[SerializeField]
	Text breedBtnTxt;

	[SerializeField]
	RectTransform resourcesContainer;

	[SerializeField]
	Material guiMaterial;
	

	List<ResourceForBreedingController> resources;

	int builtNro;
	int maxNro;
	int unitsToBuild;
	/// <summary>
	/// Upper bound for UnitsToBuild, set by SetEntity; AddUnit disables the plus button once the
	/// amount reaches it.
	/// </summary>
	int maxBuildableUnits;

	UnitsInventory unitsInventory;
	ResourcesInventory resourcesInventory;
	
	public int BuiltNro {
		set {
			builtNro = value;
			// With a limit of 10, a count of 4 shows "04".
			if (BuiltNro < MaxNro) {
				builtTxt.text = builtNro.ToString("00");
			} else if (BuiltNro == MaxNro) {
				// The custom format has no digit placeholders, so the number is dropped and the
				// literal text MAX is shown.
				builtTxt.text = builtNro.ToString("MAX");
				// shrinkFontSize for MAX text
				builtTxt.fontSize = 15; 
				// different background for MAX text
				amountBackgroundImg.sprite = MaxBackgroundSprite;
			} else {
				// Builtn't be more builts than MAX! Something is wrong...
			}
		} get {
			return builtNro;
		}
	}
	
	public int MaxNro {
		set {
			maxNro = value;
			MaxTxt.text = maxNro.ToString("00");
		} get {
			return maxNro;
		}
	}

	public int UnitsToBuild {
		set {
			unitsToBuild = value;
			// Update UnitsToBuild text
			buildAmountTxt.text = value.ToString("00");
			// Update buildTimeTxt
			buildTimeTxt.text = StringUtils.parseTime(Mathf.Ceil(entityRelated.BuildingTime * unitsToBuild));
			// Update resources
			UpdateResources();
		} get {
			return unitsToBuild;
		}
	}

	void Awake() {
		unitsInventory = UnitsInventory.getUnitsInventory();
		resourcesInventory = ResourcesInventory.getResourcesInventory();
		// GetComponentsInChildren without arguments skips inactive objects, so only rows active at
		// this point take part.
		resources = new List<ResourceForBreedingController>(resourcesContainer.GetComponentsInChildren<ResourceForBreedingController>());
		OnLanguageChanged();
	}

	public void SetEntity(EntityData entityData, bool canBuy = true) {
		entityRelated = entityData;
		// Icon
		icon.sprite = iconRefRectTransform.GetComponent<Image>().sprite;
		GUIUtils.copyRectTransform(iconRefRectTransform, icon.rectTransform);
		GUIUtils.changeSpriteKeepingProportions(icon, entityRelated.Icon.IconIdle);

		UnitDetail unitDetail = unitsInventory.getUnitDetailFor(entityData);
		// The limit is set before the built count because the BuiltNro setter compares against it.
		MaxNro = GameProgress.getGameProgress().calcBreedingLimit();
		BuiltNro = unitDetail != null ? unitDetail.Quantity : 0;
		UnitImprovement unitImpr = School.Instance.getCurrentUnitImprovementByEntity(entityData);

		// Level
		levelTxt.text = unitImpr.Level.ToString();
		// Health
		Lang lang = LanguageManager.Instance.GetLang();
		hpTxt.text = lang.getString("InfoPanel_HealthPoints") + ": " + unitImpr.Life.ToString();
		
		// guiMaterial is one shared material, so setting _Lerp in either branch changes every
		// Image currently using it, including resource rows UpdateResources marked as
		// unaffordable.
		if (canBuy) {
			// 1. Get maxUnits = Max Nro - Units created (wait + barracks)
			maxBuildableUnits = MaxNro - UnitHelper.getUnitsAmountOfType(entityData, true, true);
			// 2. Get min maxUnits = Max Balance/Min resource amount
			maxBuildableUnits = Mathf.Min(maxBuildableUnits, resourcesInventory.getMaximunBuyableUnits(entityData));
			// Starts at the largest allowed amount, e.g. a limit of 10 with 3 units already
			// counted leaves 7, and resources for 5 cut it to 5; that is why the plus button
			// starts disabled.
			UnitsToBuild = maxBuildableUnits; // Pass the range to UnitsToBuild
			// Can break if there is no resources: at least UnitsToBuild must be 1
			plusBtn.interactable = false;
			minusBtn.interactable = UnitsToBuild > 1;
			breedBtn.interactable = true;
			// change shader to normal
			guiMaterial.SetFloat("_Lerp", 0);
		} else {
			plusBtn.interactable = minusBtn.interactable = false;
			maxBuildableUnits = 1;
			UnitsToBuild = 1;
			breedBtn.interactable = false;
			// change shader to gray
			guiMaterial.SetFloat("_Lerp", 0.7f);
		}
		UpdateResources();
	}

	void UpdateResources() {
		foreach (ResourceForBreedingController item in resources) {
			Resource resource = item.ResourceRelated;
			ResourceDetail resourceDetail = entityRelated.ResourceDetails.Find(obj => obj.Resource == resource);
			item.Required = resourceDetail != null ? resourceDetail.Quantity : 0;
			// Resources the entity does not need show 0 required and 0 to spend; a cost of 4 per
			// unit at 3 units gives 12.
			item.ToSpend = resourceDetail != null ? UnitsToBuild * resourceDetail.Quantity : 0;
			item.Balance = resourcesInventory.getResourceAmount(resource);

			// Rows whose cost exceeds the stock get the shared guiMaterial; the rest go back to
			// the default material.
			if (item.ToSpend > item.Balance) {
				// add shader to item
				item.GetComponent<Image>().material = guiMaterial;
			} else {
				// remove shader to item
				item.GetComponent<Image>().material = null;
			}
		}
	}

	public void Open() {
		gameObject.SetActive(true);
		popupMask.SetActive(true);
	}

	public void Close() {
		gameObject.SetActive(false);
		popupMask.SetActive(false);
	}

	public void AddUnit() {
		UnitsToBuild++;
		// Only the button states keep the amount between 1 and maxBuildableUnits; the setter
		// itself does not clamp.
		plusBtn.interactable = UnitsToBuild < maxBuildableUnits;
		minusBtn.interactable = true;
	}

	public void TakeUnit() {
		UnitsToBuild--;
		minusBtn.interactable = UnitsToBuild > 1;
		plusBtn.interactable = true;
	}

	public void Breed() {
		// Start the creation of UnitsToBuild units
		resourcesInventory.buy(entityRelated, UnitsToBuild);
		unitsInventory.buildUnit(entityRelated, UnitsToBuild);
		Close();
	}

	public void getInfo() {
		MasterMenuController.Instance.InfoController.Open(entityRelated);
	}

	public void OnLanguageChanged() {
		Lang lang = LanguageManager.Instance.GetLang();
		titleTxt.text = lang.getString("Breeding_Title");
		breedBtnTxt.text = lang.getString("BreedingPopup_Breed");
	}

	public bool exists()
    {
		// Unity overrides == for destroyed objects, so this returns false once the component has
		// been destroyed.
		return this != null;
    }
}
