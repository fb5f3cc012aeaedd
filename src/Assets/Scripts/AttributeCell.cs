/*
 * Shows one point of an attribute bar by swapping a single image among three assigned dot sprites:
 * empty, full or next.
 */
using UnityEngine;
using UnityEngine.UI;

public class AttributeCell : MonoBehaviour
{
	[SerializeField]
	private Image attributeImg;

	[SerializeField]
	private Sprite dotEmpty;
	[SerializeField]
	private Sprite dotFull;
	[SerializeField]
	private Sprite dotNext;

	public void SetEmpty()
	{
		attributeImg.sprite = dotEmpty;
	}

	public void SetFull()
	{
		attributeImg.sprite = dotFull;
	}

	public void SetNext()
	{
		attributeImg.sprite = dotNext;
	}
}
