/*
 * Serializable pairing of a resource with its drop chance, which the inspector limits to the range
 * 0 to 1.
 */
using UnityEngine;

[System.Serializable]
public class ResourceDropDetail {

	[SerializeField]
	private Resource resourceDropped;
	public Resource ResourceDropped {
		get {
			return resourceDropped;
		}
		set {
			resourceDropped = value;
		}
	}

	[SerializeField][Range(0f,1f)]
	private float dropPercentage;
	public float DropPercentage {
		get {
			return dropPercentage;
		}
		set {
			dropPercentage = value;
		}
	}
}
