/*
 * Displays a resource prize in the UI: setting Resource or Amount immediately updates the bound
 * Image or Text, and Start makes both wobble endlessly.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

    public class ResourcePrizeController : MonoBehaviour {

		[SerializeField] private Image resourceImg;
		private Resource resource;
		public Resource Resource{
			get{
				return resource;
			}
			set{
				resource = value;
				resourceImg.sprite = resource.Icon;
				resourceImg.SetNativeSize();
			}
		}

		[SerializeField] private Text amountTxt;
		private int amount;
		public int Amount{
			get{
				return amount;
			}
			set{
				amount = value;
				amountTxt.text = amount.ToString();
			}
		}

		[SerializeField] private Transform amountContainer;

		void Start () {
			// Each punch rotates up to 5 degrees about z over 2 seconds with 3 vibrations, and
			// SetLoops(-1) repeats it forever.
			resourceImg.transform.DOPunchRotation(Vector3.forward*5f, 2f, 3).SetLoops(-1);
			amountContainer.DOPunchRotation(Vector3.forward*5f, 2f, 3).SetLoops(-1);
		}
	}
