/*
 * Runs the confirmation popup for buying a general improvement. Awake caches the inventory, the
 * resource rows under the container and the button that holds the update label. SetImprovement
 * fills the icon, title and cost rows and sets whether buying is allowed, which also toggles the
 * button. OnBuy spends the resources, starts the improvement in the game progress and closes the
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class WorkshopPopupController : MonoBehaviour, LanguageManager.ILanguageChange
{

	[SerializeField]
	private GeneralImprovement currentImprovement;
	[SerializeField]
	private GeneralImprovement nextImprovement;

	[SerializeField]
	private GameObject popupMask;

	[SerializeField]
	private Image iconImg;
	[SerializeField]
	private RectTransform iconRefRectTransform;
	[SerializeField]
	private Text titleTxt;
	[SerializeField]
	private Text updateTxt;

	[SerializeField]
	private RectTransform resourcesContainer;

	private bool canBuy;
	public bool CanBuy {
		get
		{
			return canBuy;
		}
		set
		{
			canBuy = value;
			updateBtn.interactable = value;
		}
	}

	private List<ResourceForWorkshopController> resources;

	private ResourcesInventory resourcesInventory;
	private Button updateBtn;

	private void Awake()
	{
		resourcesInventory = ResourcesInventory.getResourcesInventory();
		resources = new List<ResourceForWorkshopController>(resourcesContainer.GetComponentsInChildren<ResourceForWorkshopController>());
		updateBtn = updateTxt.GetComponentInParent<Button>();
		// Sets the initial labels before the first SetImprovement call, which later replaces the
		// title with the improvement's name.
		OnLanguageChanged();
	}

	// Update is called once per frame
	void Update ()
	{

	}

	public void SetImprovement(GeneralImprovement improvement, bool canBuy = true)
	{
		currentImprovement = improvement;
		// The cost shown and paid comes from School's next improvement for the argument's type,
		// not from the argument itself.
		nextImprovement = School.Instance.getNextGeneralImprovementByType(improvement.Type);
		CanBuy = canBuy;


		iconImg.sprite = improvement.Icon;
		iconImg.SetNativeSize();
		Lang currentLang = LanguageManager.Instance.GetLang();
		titleTxt.text = GeneralImprovement.getDisplayName(improvement, currentLang);

		UpdateResources();
	}

	private void UpdateResources()
	{
		// If any cost line is a currency, only currency rows are shown; otherwise only
		// non-currency rows are shown. A shown row whose resource is not in the cost gets Required
		// 0, which switches it to the empty icon.
		if (nextImprovement.Cost.ResourceDetails.Find(res => res.Resource.IsCurrency) != null)
		{
			foreach (ResourceForWorkshopController resourceView in resources)
			{
				Resource resource = resourceView.ResourceRelated;
				if (resource.IsCurrency)
				{
					ResourceDetail resDetail = nextImprovement.Cost.ResourceDetails.Find(obj => obj.Resource == resource);
					resourceView.Required = resDetail != null ? resDetail.Quantity : 0;
					resourceView.Balance = resourcesInventory.getResourceAmount(resource);
					resourceView.gameObject.SetActive(true);
				}
				else
				{
					resourceView.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			foreach (ResourceForWorkshopController resourceView in resources)
			{
				Resource resource = resourceView.ResourceRelated;
				if (!resource.IsCurrency)
				{
					ResourceDetail resDetail = nextImprovement.Cost.ResourceDetails.Find(obj => obj.Resource == resource);
					resourceView.Required = resDetail != null ? resDetail.Quantity : 0;
					resourceView.Balance = resourcesInventory.getResourceAmount(resource);
					resourceView.gameObject.SetActive(true);
				}
				else
				{
					resourceView.gameObject.SetActive(false);
				}
			}
		}
	}

	public void OnBuy()
	{
		// Does nothing unless the caller reported enough resources when the improvement was set.
		if (CanBuy)
		{
			resourcesInventory.buy(nextImprovement);
			GameProgress.getGameProgress().startImprovement(nextImprovement);
			Close();
		}
	}

	public void Open()
	{
		gameObject.SetActive(true);
		popupMask.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
		popupMask.SetActive(false);
	}

	public void OnLanguageChanged()
	{
		Lang currentLang = LanguageManager.Instance.GetLang();
		titleTxt.text = currentLang.getString("Workshop_Title");
		updateTxt.text = currentLang.getString("WorkshopPopup_Update");
	}

	public bool exists()
	{
		return this != null;
	}
}
