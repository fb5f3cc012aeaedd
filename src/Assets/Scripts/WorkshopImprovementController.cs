/*
 * Shows one general improvement of the workshop, chosen by the serialized type, with its level,
 * extra value and an update button. UpdateData reads the current and next improvement from School
 * and redraws the controls, and UpdateText sets the localized labels. Both run on Start and again
 * on level-up notifications, while selection notifications only rerun UpdateData. The update
 * button opens the workshop popup with the next level and whether the inventory covers its cost.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class WorkshopImprovementController : MonoBehaviour, ImprovementSuscriptor.IGeneralImprovement, LanguageManager.ILanguageChange
{
	[SerializeField]
	private GeneralImprovementType type;

	[SerializeField]
	private Text nameTxt;
	[SerializeField]
	private Image iconImg;
	[SerializeField]
	private Text descriptionTxt;
	[SerializeField]
	private Text lvlTxt;
	[SerializeField]
	private Text improvementExtraValueTxt;
	[SerializeField]
	private GameObject OnOffSlider;
	[SerializeField]
	private GameObject LevelContainer;
	[SerializeField]
	private Transform LevelDotContainer;
	[SerializeField]
	private Slider improvementSlider;
	[SerializeField]
	private Button updateBtn;
	[SerializeField]
	private Text updateBtnTxt;

	[SerializeField]
	private LevelDotController levelDotIndicatorPrefab;

	[SerializeField]
	private WorkshopPopupController workshopPopupController;

	private GeneralImprovement currentImprovement;
	private GeneralImprovement nextImprovement;

	private Canvas messageCanvas;

	private void Start()
	{
		messageCanvas = GameObject.Find("Canvas Messages").GetComponent<Canvas>();
		UpdateData();
		UpdateText();
		ImprovementSuscriptor.Instance.addObserver(this);
	}

	private void UpdateData()
	{
		currentImprovement = School.Instance.getCurrentGeneralImprovementByType(type);
		nextImprovement = School.Instance.getNextGeneralImprovementByType(type);

		// The button is usable only when a next level exists and is not already in progress.
		updateBtn.interactable = nextImprovement != null && !nextImprovement.isInProgress();
		if (type == GeneralImprovementType.Autoloot)
		{
			LevelContainer.SetActive(false);
			OnOffSlider.SetActive(true);
			// Autoloot shows an on/off slider instead of level dots, and the slider can be changed
			// only when no next level is left. Its position comes from the "autoloot" preference,
			// which defaults to 1.
			improvementSlider.interactable = nextImprovement == null;
			improvementSlider.value = PlayerPrefs.GetInt("autoloot", 1);
		}
		else
		{
			LevelContainer.SetActive(true);
			OnOffSlider.SetActive(false);
			int maxLvl = School.Instance.getGeneralImprovementMaxLvlByType(type);
			LevelDotContainer.getAllChildren(true).ForEach(obj => Destroy(obj.gameObject));
			for (int i = 1; i <= maxLvl; i++)
			{
				LevelDotController levelDotController = Instantiate(levelDotIndicatorPrefab);
				levelDotController.transform.SetParent(LevelDotContainer, false);
				// Dots below the next level are full. With a max of 5 and next level 3, dots 1 and
				// 2 are full and dots 3 to 5 are empty; with no next level, all of them are full.
				if (nextImprovement != null && i >= nextImprovement.Level)
				{
					levelDotController.SetEmpty();
				}
				else
				{
					levelDotController.SetFull();
				}
			}
		}

		if(type == GeneralImprovementType.SlotAmountBreeding || type == GeneralImprovementType.SlotAmountDeploy)
		{
			// Slot improvements show how many slots they add over the minimum level, so a Value1
			// of 5 against a minimum of 3 shows "+2".
			int extraSlot = currentImprovement.Value1 - School.Instance.getMinimunGeneralImprovementByType(type).Value1;
			improvementExtraValueTxt.text = "+" + extraSlot.ToString("0");
		}
		else
		{
			improvementExtraValueTxt.text = string.Empty;
		}
	}

	private void UpdateText()
	{
		Lang currentLang = LanguageManager.Instance.GetLang();
		nameTxt.text = GeneralImprovement.getDisplayName(currentImprovement, currentLang);
		descriptionTxt.text = GeneralImprovement.getDescriptionText(currentImprovement, currentLang);
		lvlTxt.text = currentLang.getString("level").ToUpper();
		updateBtnTxt.text = currentLang.getString("update").ToUpper();
	}

	public void updateImprovement()
	{
		ResourcesInventory resInv = ResourcesInventory.getResourcesInventory();
		List<ResourceDetail> costList = nextImprovement.Cost.ResourceDetails;
		bool canBuy = true;
		// canBuy stays true only if every cost line is covered by the inventory; an empty cost
		// list leaves it true.
		costList.ForEach(costDet => canBuy &= (resInv.getResourceAmount(costDet.Resource) >= costDet.Quantity));

		workshopPopupController.Open();
		workshopPopupController.SetImprovement(nextImprovement, canBuy);
	}

	public void OnImprovementValueChanged(float newValue)
	{
		if (type == GeneralImprovementType.Autoloot)
		{
			// Any positive slider value is stored as 1 and anything else as 0; other improvement
			// types ignore the slider.
			PlayerPrefs.SetInt("autoloot", newValue > 0 ? 1 : 0);
		}
	}

	#region ImprovementSuscriptor methods implementation
	public void OnImprovementSelected(GeneralImprovementType improvementSelected)
	{
		UpdateData();
	}

	public void OnImprovementLeveledUp(GeneralImprovementType improvementLeveledUp)
	{
		UpdateData();
		UpdateText();
	}

	public bool exists()
	{
		return this != null;
	}
	#endregion

	public void OnLanguageChanged()
	{
		UpdateText();
	}
}
