/*
 * Shows one resource's per-unit cost and its to-spend/balance pair in a breeding popup row; the
 * popup writes all three values.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourceForBreedingController : MonoBehaviour {
	[SerializeField]
	Resource resourceRelated;

	[SerializeField]
	Image iconImg;
	[SerializeField]
	Text requiredPerUnitTxt;
	[SerializeField]
	Text toSpendAndBalanceTxt;

	int required;
	int toSpend;
	int balance;

	public Resource ResourceRelated {
		get {
			return resourceRelated;
		}
	}

	public int Required {
		set {
			required = value;
			// Set required amount per unit
			requiredPerUnitTxt.text = value.ToString("00");
			// Change icon of resource, showing the empty icon
			// if it is not required
			if (value <= 0) {
				// A zero or negative requirement swaps in the empty icon, marking that the entity
				// needs none of this resource.
				iconImg.sprite = ResourceRelated.EmptyIcon;
			} else {
				iconImg.sprite = ResourceRelated.Icon;
			}
		} get {
			return required;
		}
	}
	
	public int ToSpend {
		set {
			toSpend = value;
			// Both setters rebuild the pair, so after setting 12 and 30 in either order the text
			// reads 12/30.
			toSpendAndBalanceTxt.text = (toSpend + "/" + balance);
		} get {
			return toSpend;
		}
	}

	public int Balance {
		set {
			balance = value;
			toSpendAndBalanceTxt.text = (toSpend + "/" + balance);
		} get {
			return balance;
		}
	}

	void Awake() {
		iconImg.sprite = resourceRelated.Icon;
	}
}
