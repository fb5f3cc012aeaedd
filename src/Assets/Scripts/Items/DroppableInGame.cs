/*
 * Base behaviour for collectable items dropped during play. Awake gives each item a rigidbody
 * reference, an enlarged trigger child, a private material and a repeating glow. The timer,
 * pointer click or enter, and the OnRewardClaimed notification all end in the subclass's Grab.
 * Update advances glowingTime and the Glow coroutine turns it into shader values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using DG.Tweening;

public abstract class DroppableInGame : MonoBehaviour {

	public float duration = 2f;
	public float timeBetweenGlows = 1f;
	public float minLinePosition;
	public float maxLinePosition = 1.5f;
	public float glowingSpeed = 2f;
	protected Rigidbody2D rb2d;
	protected bool grabbed = false;
	protected Material ownMaterial;

	protected bool glowing = true;
	private bool growing = true;
	public const float spawnForce = 300;
	protected float glowingTime = 0f;
	protected Tween dieTween;

	void Awake() {
		rb2d = GetComponent<Rigidbody2D>();
		
		CreateBiggerCollider();
		
		SpriteRenderer renderer = GetComponent<SpriteRenderer>();
		// Copying the material lets the glow edits below affect only this item's renderer.
		ownMaterial = new Material(renderer.material);
		renderer.material = ownMaterial;

	    NotificationCenterCS.DefaultCenter.AddObserver(this, "OnRewardClaimed");
		StartCoroutine(Glow());
	}
	
	void Start () {

		// dieAfterTime is fixed to true, so every item is grabbed automatically after 2 seconds
		// and the duration-based Die branch is not taken.
		bool dieAfterTime = true;
		if (dieAfterTime)
		{
			Invoke("Grab", 2);
		}
		else
		{
			Invoke("Die", duration);
		}
	}

	void Update(){
		if (glowing) {
			glowingTime+=Time.deltaTime*glowingSpeed;
		}
	}
	
	IEnumerator Glow() {

		Color glowColor = ownMaterial.GetColor("_GlowColor");
		
		while (this != null) {
			glowing = true;
			// With maxLinePosition 1.5 the line follows glowingTime up to 1.5 and then mirrors
			// back, so glowingTime 2 gives 3 - 2 = 1. Alpha falls from 1 to 0 over the first half
			// and then stays 0.
			ownMaterial.SetFloat("_LinePosition", glowingTime < maxLinePosition ? glowingTime : maxLinePosition*2f - glowingTime);
			
			Color newColor = new Color(glowColor.r, glowColor.g, glowColor.b, 
				(1f - (glowingTime < maxLinePosition ? glowingTime:maxLinePosition)/maxLinePosition));
			ownMaterial.SetColor("_GlowColor", newColor);
			
			// Past twice the maximum (3), the sweep resets to minLinePosition. Update stops
			// advancing it during the timeBetweenGlows pause.
			if (glowingTime > maxLinePosition*2) {//finished glowing
				glowing = false;
				glowingTime = minLinePosition;
				ownMaterial.SetFloat("_LinePosition", 0f);
				yield return new WaitForSeconds(timeBetweenGlows);
			}
			
			yield return new WaitForEndOfFrame();
		}
	}

	public abstract void Grab ();

	/// <summary>
	/// Requires a BoxCollider2D and a SpriteRenderer on this object. The child trigger copies their
	/// size and sprite and is scaled by 2, so each side doubles, and the clear colour keeps it
	/// invisible.
	/// </summary>
	void CreateBiggerCollider(){
		GameObject colliderSon = new GameObject("ColliderSon");
		colliderSon.layer = gameObject.layer;
		Transform colliderTransform = colliderSon.transform;
		colliderTransform.SetParent(transform);

		BoxCollider2D thisCollider = GetComponent<BoxCollider2D>();
		BoxCollider2D newBoxCollider = colliderSon.AddComponent<BoxCollider2D>();
		newBoxCollider.isTrigger = true;
		newBoxCollider.size = thisCollider.size;

		SpriteRenderer thisRenderer = GetComponent<SpriteRenderer>();
		SpriteRenderer newSpriteRenderer = colliderSon.AddComponent<SpriteRenderer>();
		newSpriteRenderer.sortingLayerID = thisRenderer.sortingLayerID;
		newSpriteRenderer.sortingOrder = thisRenderer.sortingOrder;
		newSpriteRenderer.sprite = thisRenderer.sprite;
		newSpriteRenderer.color = Color.clear;

		colliderTransform.localPosition = Vector3.zero;
		colliderTransform.localScale = Vector3.one*2;
	}

	public void Die(){
		// The stored tween turns repeat calls into no-ops. The item shrinks to zero over 0.5
		// seconds with InBack and is then destroyed.
		if(dieTween == null){
			dieTween = transform.DOScale (0f, 0.5f).SetEase (Ease.InBack).OnComplete (()=>{
				Destroy (gameObject);
			});
		}
	}

	public void OnPointerClick (PointerEventData eventData)
	{
		Grab ();
	}

	public void OnPointerEnter (PointerEventData eventData)
	{
		Grab ();
	}

   public void OnRewardClaimed()
   {
       Grab();
   }

	public static List<DroppableInGame> getAllDropables(){
		return new List<DroppableInGame>(FindObjectsOfType<DroppableInGame> ());
	}

	public static void SendDropablesToTheBack(){
		getAllDropables ().ForEach (obj => {
			SpriteRenderer renderer = obj.GetComponent<SpriteRenderer>();
			renderer.sortingLayerName = "Default";
			renderer.sortingOrder = 1;
		});
	}

	public static void SendDropablesToTheFront(){
		getAllDropables ().ForEach (obj => {
			SpriteRenderer renderer = obj.GetComponent<SpriteRenderer>();
			renderer.sortingLayerName = "Dropables";
			renderer.sortingOrder = 0;
		});
	}

	public virtual DroppableInGame makeDropable (Entity dyingEntity)
	{
		// The clone's own Awake sets rb2d during Instantiate, so the upward spawnForce can be
		// applied immediately.
		DroppableInGame newPowerUp = Instantiate (this);
		newPowerUp.transform.position = dyingEntity.transform.position;
		
		newPowerUp.transform.SetParent (dyingEntity.CurrentLine.transform);
		newPowerUp.rb2d.AddForce (Vector2.up * spawnForce);
		return newPowerUp;
	}

}
