/*
 * Pickup for a resource drop: the first Grab adds one resourceRelated to the inventory and tweens
 * toward (-15, 7) over one second before destruction.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class ResourceInGame : DroppableInGame, IPointerClickHandler, IPointerEnterHandler{

	[SerializeField]
	private Resource resourceRelated;
	public Resource ResourceRelated {
		get {
			return resourceRelated;
		}
		set {
			resourceRelated = value;
		}
	}

	public override void Grab(){
		// The grabbed flag makes later calls from the timer, pointer or notification do nothing.
		if(!grabbed){
			grabbed = true;
			transform.DOMoveX (-15f, 1).OnComplete (()=>{
				Destroy (gameObject);
			}).SetEase(Ease.OutCubic);

            transform.DOMoveY (7f, 1f).SetEase (Ease.OutCirc);
	
			ResourcesInventory inventory = ResourcesInventory.getResourcesInventory ();
			inventory.addResource (resourceRelated, 1);
		}
	}
}
