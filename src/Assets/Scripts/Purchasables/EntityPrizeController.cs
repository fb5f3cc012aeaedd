/*
 * Displays an entity prize in the UI: setting Entity shows its idle icon and setting Amount
 * updates the label, while Start makes both wobble endlessly.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

    public class EntityPrizeController : MonoBehaviour {

		[SerializeField] private Image entityImg;
		private EntityData entity;
		public EntityData Entity{
			get{
				return entity;
			}
			set{
				entity = value;
				// The setter reads the value's icon directly, so Entity must not be assigned null;
				// SetNativeSize then fits the image to the sprite.
				entityImg.sprite = entity.Icon.IconIdle;
				entityImg.SetNativeSize();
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
			entityImg.transform.DOPunchRotation(Vector3.forward*5f, 2f, 3).SetLoops(-1);
			amountContainer.DOPunchRotation(Vector3.forward*5f, 2f, 3).SetLoops(-1);
		}
	}
