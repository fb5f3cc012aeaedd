/*
 * Shows one resource row of the workshop popup, bound to a single Resource. Setting Required or
 * Balance stores the value and updates the matching label.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourceForWorkshopController : MonoBehaviour
{
	public Resource ResourceRelated { get { return resourceRelated; } }

	[SerializeField]
	private Resource resourceRelated;
	[SerializeField]
	private Image iconImg;
	[SerializeField]
	private Text requiredPerUnitTxt;
	[SerializeField]
	private Text toSpendAndBalanceTxt;

	private int required;
	public int Required {
		get
		{
			return required;
		}
		set
		{
			required = value;
			// "00" pads to two digits, so 5 shows as "05". An amount of zero or less swaps in the
			// resource's empty icon.
			requiredPerUnitTxt.text = value.ToString("00");
			if (value <= 0f)
			{
				iconImg.sprite = ResourceRelated.EmptyIcon;
			}
			else
			{
				iconImg.sprite = ResourceRelated.Icon;
			}
		}
	}

	private int balance;
	public int Balance{
		get
		{
			return balance;
		}
		set
		{
			balance = value;
 toSpendAndBalanceTxt.text = balance.ToString();
		}
	}

	private void Awake()
	{
		iconImg.sprite = resourceRelated.Icon;
	}
}
