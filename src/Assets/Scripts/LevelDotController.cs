/*
 * Shows one level dot by toggling two child objects: full shows only the full dot, next shows only
 * the next dot, and empty hides both.
 */
using UnityEngine;

public class LevelDotController : MonoBehaviour
{
	[SerializeField]
	private GameObject dotFull;
	[SerializeField]
	private GameObject dotNext;

	public void SetFull()
	{
		dotFull.SetActive(true);
		dotNext.SetActive(false);
	}

	public void SetEmpty()
	{
		dotFull.SetActive(false);
		dotNext.SetActive(false);
	}

	public void SetNext()
	{
		dotFull.SetActive(false);
		dotNext.SetActive(true);
	}
}
