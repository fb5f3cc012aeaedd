/*
 * Runs a two-step tutorial that is switched on only when the loaded level's number is "01". In the
 * first step the player picks a zombie slot while a background mask and raycast blockers cover the
 * rest of the UI. In the second step the player picks a line. During step two, ShowLine and
 * HideLine schedule each other through Invoke, which makes the lines take turns. Each turn lifts
 * one line's entities above the mask and shows its button, then restores them and moves on to the
 * next line. initialLayers carries each lifted entity's original sorting values from ShowLine to
 * HideLine.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spriter2UnityDX;

public class TutorialController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. The Instance getter falls back to a scene search if it is read before Awake
	/// has run.
	/// </summary>
	private static TutorialController instance;

	[SerializeField] private GameObject step1BackgroundMask;
	[SerializeField] private GameObject[] step1RaycastBlockers;
	[SerializeField] private TutorialButtonMask[] slotBtnMasks;

	[SerializeField] private GameObject step2BackgroundMask;
	[SerializeField] private TutorialButtonMask[] step2BtnMasks;

	[SerializeField] private Line[] lines;
	[SerializeField] private Button[] lineButtons;
	[SerializeField] private Text stepIndicator;

	/// <summary>
	/// Holds each entity's original {sortingLayerID, sortingOrder}, and only for the line currently
	/// lifted.
	/// </summary>
	private Dictionary<Entity, int[]> initialLayers = new Dictionary<Entity, int[]>();

	[SerializeField] private string step2EntitiesTargetLayer = "GUI";
	[SerializeField] private int step2EntitiesTargetOrderInLayer = 10;
	[SerializeField] private float lineLayerSwitchingTime = .5f;

	/// <summary>
	/// The ShowLine/HideLine loop keeps going only while this is true.
	/// </summary>
	private bool step2;
	/// <summary>
	/// Indexes both lines and lineButtons, so lineButtons needs at least as many entries as lines.
	/// </summary>
	private int nextLine;

	private bool active;

	public static TutorialController Instance 
	{
		get
		{
			if (instance == null)
			{
				instance = GameObject.FindObjectOfType<TutorialController>();
			}
			return instance;
		}
	}

	public bool Active
	{
		get { return active; }
	}

	void Awake()
	{
		instance = this;
	}
	
	// Use this for initialization
	void Start ()
	{
		Lang lang = LanguageManager.Instance.GetLang();
		this.stepIndicator.text = lang.getString("Tutorial_ChooseZombie");

		// This notification is the only path shown that turns the tutorial on.
		NotificationCenterCS.DefaultCenter.AddObserver(this, "OnEnemiesLoaded");
	}

	public void OnZombieChosen()
	{
		// A second pick during step two is ignored, so it does not start a second Invoke loop.
		if (this.active && !this.step2)
		{	
			Lang lang = LanguageManager.Instance.GetLang();
			this.stepIndicator.text = lang.getString("Tutorial_ChooseLine");

			foreach (TutorialButtonMask mask in this.slotBtnMasks)
			{
				mask.gameObject.SetActive(false);
			}

			foreach (TutorialButtonMask mask in this.step2BtnMasks)
			{
				mask.gameObject.SetActive(true);
			}

			foreach (GameObject go in this.step1RaycastBlockers)
			{
				go.SetActive(false);	
			}

			this.step2BackgroundMask.SetActive(true);

			this.step2 = true;
			this.nextLine = 0;
			
			// The first line is lifted after lineLayerSwitchingTime, which is 0.5 s by default.
			base.Invoke("ShowLine", this.lineLayerSwitchingTime);
		}
	}
	

	void ShowLine()
	{
		if(this.step2)
		{
			this.initialLayers.Clear();

			Entity[] entitiesInLine = this.lines[this.nextLine].GetComponentsInChildren<Entity>();
			foreach (Entity entity in entitiesInLine)
			{
				EntityRenderer renderer = entity.GetComponentInChildren<EntityRenderer>();
				// An entity without a Spriter EntityRenderer falls back to the first
				// SpriteRenderer among its children.
				if (renderer == null)
				{
					SpriteRenderer sr = entity.GetComponentInChildren<SpriteRenderer>();
					this.initialLayers[entity] = new int[] { sr.sortingLayerID, sr.sortingOrder };
					sr.sortingLayerName = this.step2EntitiesTargetLayer;
					sr.sortingOrder = this.step2EntitiesTargetOrderInLayer;
				}
				else
				{
					this.initialLayers[entity] = new int[] { renderer.SortingLayerID, renderer.SortingOrder };
					renderer.SortingLayerName = this.step2EntitiesTargetLayer;
					renderer.SortingOrder = this.step2EntitiesTargetOrderInLayer;
				}
			}

			// ColorBlock is a struct, so it is copied, changed and assigned back. Alpha 1 makes
			// the button's normal colour visible.
			ColorBlock btnColors = this.lineButtons[nextLine].colors;
			Color color = this.lineButtons[nextLine].colors.normalColor;
			color.a = 1;
			btnColors.normalColor = color;
			this.lineButtons[nextLine].colors = btnColors;

			base.Invoke("HideLine", this.lineLayerSwitchingTime);
		}
	}

	void HideLine()
	{
		Entity[] entitiesInLine = this.lines[this.nextLine].GetComponentsInChildren<Entity>();
		foreach (Entity entity in entitiesInLine)
		{
			EntityRenderer renderer = entity.GetComponentInChildren<EntityRenderer>();
			if (renderer == null)
			{
				SpriteRenderer sr = entity.GetComponentInChildren<SpriteRenderer>();
				// Only entities that ShowLine recorded are restored. A HideLine call outside step
				// two leaves sorting unchanged but still hides the button and advances nextLine.
				if (this.initialLayers.ContainsKey(entity))
				{
					sr.sortingLayerID = this.initialLayers[entity][0];
					sr.sortingOrder = this.initialLayers[entity][1];
				}
			}
			else
			{
				if (this.initialLayers.ContainsKey(entity))
				{
					renderer.SortingLayerID = this.initialLayers[entity][0];
					renderer.SortingOrder = this.initialLayers[entity][1];
				}
			}
		}

		ColorBlock btnColors = this.lineButtons[nextLine].colors;
		Color color = this.lineButtons[nextLine].colors.normalColor;
		color.a = 0;
		btnColors.normalColor = color;
		this.lineButtons[nextLine].colors = btnColors;

		this.initialLayers.Clear();
		// Wraps round. For example, with 3 lines the index goes from 2 back to 0.
		this.nextLine = (this.nextLine + 1) % this.lines.Length;
		// Always schedules the next turn after a fixed 0.5 s. ShowLine does nothing once step2 is
		// false, and that ends the loop.
		base.Invoke("ShowLine", .5f);
	}

	public void OnLineChosen()
	{
		if (this.active)
		{
			SetActive(false);
			this.HideLine();
			this.step2 = false;
		}
	}

	public void SetActive(bool active)
	{
		this.active = active;

		this.step1BackgroundMask.SetActive(active);
		foreach (TutorialButtonMask mask in this.slotBtnMasks)
		{
			mask.gameObject.SetActive(active);
		}

		foreach (GameObject go in this.step1RaycastBlockers)
		{
			go.SetActive(active);	
		}

		if (active)
		{
			Lang lang = LanguageManager.Instance.GetLang();
			this.stepIndicator.text = lang.getString("Tutorial_ChooseZombie");
		}

		// Puts any lifted line back and hides every step-two object, so both turning on and
		// turning off leave the tutorial at step one.
		this.HideLine();
		this.step2 = false;
		this.step2BackgroundMask.SetActive(false);
		foreach (TutorialButtonMask mask in this.step2BtnMasks)
		{
			mask.gameObject.SetActive(false);
		}
    }
	
	public void OnEnemiesLoaded()
	{
		LevelData levelData = LevelLoading.Instance.LevelSelected;
		// The level number is compared as a string, so only the exact text "01" turns the tutorial
		// on.
		if (levelData.LevelNumber == "01")
		    SetActive(true);
	}
}
