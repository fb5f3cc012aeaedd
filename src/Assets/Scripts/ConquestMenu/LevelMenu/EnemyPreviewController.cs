/*
 * Places a visual-only copy of an enemy prefab under this object, with its Entity component and
 * any Shadow child removed; a null enemy leaves the preview untouched.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyPreviewController : MonoBehaviour {
	[SerializeField]
	Entity enemy;

	public void setEntity(Entity enemy) {
		if (enemy == null) {
			return;
		}
		Entity newEnemy = Instantiate(enemy);
		newEnemy.PrefabName = enemy.name; // Set the real name
		newEnemy.transform.SetParent(transform);
		newEnemy.transform.localPosition = Vector3.zero;
		newEnemy.transform.localScale = Vector3.one;
		Destroy(newEnemy.GetComponent<Entity>());
		// Destroy Shadow
		Shadow shadow = newEnemy.GetComponentInChildren<Shadow>();
		if (shadow != null) {
			Destroy(shadow.gameObject);
		}
	}
}
