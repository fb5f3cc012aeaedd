/*
 * Shows a health slider over an entity. The bar follows the entity each frame and hides its images
 * unless health is between empty and full; a coroutine rechecks this every 0.1 s until health
 * reaches zero.
 */
using UnityEngine;
using System.Collections;

public class HealthBar : MonoBehaviour {
	[SerializeField]
	private UnityEngine.UI.Slider health;
	[SerializeField]
	private Entity entity;
	/// <summary>
	/// Setting the entity also links the bar back to it.
	/// </summary>
	public Entity Entity { set { entity = value;  entity.HealthBar = this; } }
	private UnityEngine.UI.Image[] childrenImages;
	private float timeSinceLastChange = 0;

	// Use this for initialization
	void Start () {
		childrenImages = GetComponentsInChildren<UnityEngine.UI.Image> ();
		checkIfVisible ();
		StartCoroutine (turnOffPeriodically ());
	}
	
	// Update is called once per frame
	void Update () {
		transform.position = entity.transform.position;
		timeSinceLastChange += Time.deltaTime;
	}

	public IEnumerator turnOffPeriodically () {
		while (this != null && health.value > 0f) {
			checkIfVisible ();
			yield return new WaitForSeconds (0.1f);
		}
		setVisibility (false);
	}

	public void UpdateHealth (int hp, int maxHP) {
		// Converts to a fraction, for example 30 of 120 HP gives 0.25.
		UpdateHealth (((float)hp) / ((float)maxHP));
	}

	public void UpdateHealth (float percentage) {
		health.value = percentage;
		timeSinceLastChange = 0;
		checkIfVisible ();
	}

	private void checkIfVisible () {
		// Bars at full health or at zero are hidden, so only damaged, living entities show one.
		bool visible = health.value > 0f && health.value < 1f;
		setVisibility (visible);

	}

	private void setVisibility (bool value) {
		if (childrenImages != null) {
			for (int i = 0; i < childrenImages.Length; ++i) {
				childrenImages [i].enabled = value;
			}
		}
	}

	/// <summary>
	/// Enemies get the human bar prefab and the others get the zombie prefab. The scale is reset to
	/// one after parenting under the shared container.
	/// </summary>
	public static HealthBar CreateHealthBar (Entity entity) {
		HealthBar healthBar = GameObject.Instantiate (
			entity.IsEnemy? GameManager.Instance.HealthBarPrefabHumans : GameManager.Instance.HealthBarPrefabZombies).GetComponent<HealthBar> ();
		healthBar.Entity = entity;
		entity.HealthBar = healthBar;
		healthBar.transform.SetParent (GameManager.Instance.HealthBarsContainer);
		healthBar.transform.localScale = Vector3.one;
		return healthBar;
	}
}
