/*
 * Shows and hides the in-game objectives panel and keeps one indicator per level objective in it.
 * Start subscribes to three notifications. When LevelLoading posts OnEnemiesLoaded, indicators are
 * built from the selected level and the panel is shown, which pauses the game and darkens the
 * background. OnClick switches between Show and Hide, which mirror each other over the shared
 * hidden flag: toggle sprites, mask, pause and the sort override of every SlotDeploy canvas.
 * Objective pass and fail notifications mark the matching indicators.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LevelDataController : MonoBehaviour {

	public ObjectiveIndicator objectivePrefab;

    public GameObjectivesController objectivesController;

	[SerializeField]
	private GameObject panel;
    [SerializeField]
    private Text levelDataTxt;
	[SerializeField]
	private Toggle hideShowTgl;
	[SerializeField]
	private Button hideBtn;
	[SerializeField]
	private ObjectivesButtonConfiguration objectivesButtonConfiguration;
	[SerializeField]
	private bool hidden;
	[SerializeField]
	private Transform objectivesDescriptionContainer;

	[System.Serializable]
	public class ObjectivesButtonConfiguration{
		public Sprite showNormal;
		public Sprite showHighlighted;
		public Sprite hideNormal;
		public Sprite hideHighlighted;
	}

    private void Start()
    {
        // Each name matches a public handler below; OnEnemiesLoaded is the one LevelLoading posts
        // at the end of its setup.
        NotificationCenterCS.DefaultCenter.AddObserver(this, "OnEnemiesLoaded");
		NotificationCenterCS.DefaultCenter.AddObserver(this, "OnObjectivePassed");
		NotificationCenterCS.DefaultCenter.AddObserver(this, "OnObjectiveFailed");
    }

	/// <summary>
	/// Se llama desde el LevelLoading cuando termina de crear las tropas
	/// </summary>
    public void OnEnemiesLoaded(){
		this.Initialize ();
		Show ();
		if (GameManager.Instance.IsPaused) {
			GameManager.Instance.pauseGame ();
		}
    }

    public void Initialize(){
		LevelData selectedLevel = LevelLoading.Instance.LevelSelected;
		// Each call adds one indicator per objective without removing earlier ones, so a second
		// call duplicates the list.
		foreach (Objective objective in selectedLevel.Objectives) {
			ObjectiveIndicator indicator = Instantiate<ObjectiveIndicator> (objectivePrefab);
			// SetParent keeps the world transform by default, so scale and position are reset
			// afterwards to sit under the container.
			indicator.transform.SetParent (objectivesDescriptionContainer);
			indicator.transform.localScale = Vector3.one;
			indicator.transform.localPosition = Vector3.zero;
			indicator.setObjectiveInGame (objective);
		}
    }

    public string LevelDataTxt {
        get {
            return this.levelDataTxt.text;
        }
        set {
            this.levelDataTxt.text = value;
        }
    }

	bool ignoringInput = false;

	public void OnClick(){
		if (ignoringInput) {
			// Sets isOn back to match the panel, so a visible panel gives true, and leaves the
			// panel as it is.
			hideShowTgl.isOn = !hidden;
			return;
		}

		if (hidden) {
			Show ();
		} else {
			Hide ();
		}
	}

	public void Show(){

		if (!GameManager.Instance.IsPaused) {
			GameManager.Instance.pauseGame ();
		}
		hideShowTgl.interactable = true;
		hideBtn.interactable = true;

		SpriteState state = new SpriteState ();
		// While the panel is shown, the toggle highlights with the hide sprites because the next
		// press hides it; Hide installs the show sprites instead.
		state.highlightedSprite = objectivesButtonConfiguration.hideHighlighted;
		state.pressedSprite = objectivesButtonConfiguration.hideHighlighted;
		hideShowTgl.spriteState = state;

		//GAME_CHANGES Mascara que oscurece el fondo
		GameManager.Instance.SetMask(true);

		List<SlotDeploy> slotList = new List<SlotDeploy> (FindObjectsOfType<SlotDeploy> ());
		slotList.ForEach (delegate(SlotDeploy obj) {
			Canvas slotCanvas = obj.GetComponent<Canvas>();
			// With overrideSorting off, each slot canvas uses its parent canvas order while the
			// panel is open; Hide turns the override back on.
			slotCanvas.overrideSorting = false;	
		});

		hidden = false;
		panel.SetActive (true);
	}

	public void Hide(){
		hideShowTgl.interactable = true;
		hideBtn.interactable = true;

		SpriteState state = new SpriteState ();
		state.highlightedSprite = objectivesButtonConfiguration.showHighlighted;
		state.pressedSprite = objectivesButtonConfiguration.showHighlighted;
		hideShowTgl.spriteState = state;

		//GAME_CHANGES Mascara que oscurece el fondo
		GameManager.Instance.SetMask(false);

		if (GameManager.Instance.IsPaused) {
			GameManager.Instance.pauseGame ();
		}
		List<SlotDeploy> slotList = new List<SlotDeploy> (FindObjectsOfType<SlotDeploy> ());
		slotList.ForEach (delegate(SlotDeploy obj) {
			Canvas slotCanvas = obj.GetComponent<Canvas>();
			slotCanvas.overrideSorting = true;	
		});

		hidden = true;
		panel.SetActive (false);
	}

	public void OnObjectivePassed(NotificationCenterCS.Notification notification){
		// The notification must carry the objective under the "Objective" key. Every indicator
		// holding that same objective is marked, and if none matches the panel is unchanged.
		Objective currentObjective = (Objective)notification.data ["Objective"];
		ObjectiveIndicator[] objectives = objectivesDescriptionContainer.GetComponentsInChildren<ObjectiveIndicator> ();
		foreach (ObjectiveIndicator indicator in objectives) {
			if (indicator.Objective == currentObjective) {
				indicator.setPass (true);
			}
		}
	}

	public void OnObjectiveFailed(NotificationCenterCS.Notification notification){
		Objective currentObjective = (Objective)notification.data ["Objective"];
		ObjectiveIndicator[] objectives = objectivesDescriptionContainer.GetComponentsInChildren<ObjectiveIndicator> ();
		foreach (ObjectiveIndicator indicator in objectives) {
			if (indicator.Objective == currentObjective) {
				indicator.setPass (false);
			}
		}
	}
}
