/*
 * Copies the parent Image's sprite into this object's Image at start, so the required Mask takes
 * the parent button's shape.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Mask))]
[RequireComponent(typeof(Image))]
public class TutorialButtonMask : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		Image reference = this.transform.parent.GetComponent<Image>();
		Image mask = this.GetComponent<Image>();

		mask.sprite = reference.sprite;
	}
}
