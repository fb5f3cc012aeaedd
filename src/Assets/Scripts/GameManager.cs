/*
 * Runs one level's play session: it keeps cached lists of the scene's entities, reacts to game
 * notifications to decide victory or defeat, pays rewards, saves progress, and drives pause,
 * fast-forward and hit slow-motion through Time.timeScale. Start registers the notification
 * handlers and starts a coroutine that rebuilds the entity lists every few hundredths of a second,
 * so other code can read them instead of searching the scene. When a level ends, victory goes
 * through OnObjectivePassed, ClaimReward and SaveLevelProgress, and defeat goes through
 * MakeDefeat. Both end in the CleanScreen coroutine, which shows the result panel. Scene exits go
 * through LoadLevelAsync, and Update activates the loaded scene once it is ready.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;
using UnityEngine.EventSystems;
using FMODUnity;

/// <summary>
/// The static instance is set in Awake and found lazily by Instance, so callers that run before
/// Awake still get the scene's manager.
/// </summary>
public class GameManager : MonoBehaviour {
	private static GameManager instance;

	[SerializeField]
	private GameObject settingsScreen;
	[SerializeField]
	private GameObject screenMask;
	[SerializeField]
	private GameObject gameMask;
	[SerializeField]
	private Toggle missionTgl;

	//Health bars
	[SerializeField]
	private GameObject healthBarPrefabZombies;
	[SerializeField]
	private GameObject healthBarPrefabHumans;
	[SerializeField]
	private Canvas mainCanvas;
	[SerializeField]
	private Transform healthBarsContainer;

	[SerializeField]
	private FinishedGameController finishedGameController;
	[SerializeField]
	private GameObjectivesController objectivesController;
	[SerializeField]
	private SlotsDeployController slotsController;
	[SerializeField]
	private UnitInfoController unitInfoController;
	[SerializeField]
	private SchoolPopUpController schoolPopUpController;

	[SerializeField]
	private RewardBox firstTimeRewardPrefab;
	[SerializeField]
	private RewardBox rewardPrefab;
	[SerializeField]
	private Image flashImg;

	[SerializeField]
	private ZombieDroppedInGame zombieDroppedInGamePrefab;
	public static GameManager Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<GameManager> ();
			}
			return instance;
		}
	}

	public GameObject HealthBarPrefabZombies{ get { return healthBarPrefabZombies; } }
	public GameObject HealthBarPrefabHumans{ get { return healthBarPrefabHumans; } }
	/// <summary>
	/// Falls back to the first Canvas found in the scene when none is assigned, and caches that
	/// result.
	/// </summary>
	public Canvas MainCanvas {
		get {
			if (mainCanvas == null) {
				mainCanvas = FindObjectOfType<Canvas> ();
			}
			return mainCanvas;
		}
	} 
	public Transform HealthBarsContainer { get { return healthBarsContainer; } set { healthBarsContainer = value; } }
	public SlotsDeployController SlotsController { get { return slotsController; } }
	public UnitInfoController UnitInfoController { get { return unitInfoController; } }
	public SchoolPopUpController SchoolPopUpController { get { return schoolPopUpController; } }
	public ZombieDroppedInGame ZombieDroppedInGamePrefab { get { return zombieDroppedInGamePrefab; } }
	private List<UnitDetail> unitsOriginallySet;
	public List<UnitDetail> UnitsOriginallySet { 
		get { return unitsOriginallySet;} 
		set { unitsOriginallySet = value; }
	}


	/// <summary>
	/// Each of these lists is cleared and refilled in place by checkForEntitiesPeriodically, so a
	/// reference taken from a property sees the next refresh rather than a snapshot.
	/// </summary>
	private List<Entity> allEntities = new List<Entity>();
	private List<Entity> allLivingEntities = new List<Entity>();
	private List<Entity> allZombies = new List<Entity>();
	private List<Entity> allLivingZombies = new List<Entity>();
	private List<Entity> allHumans = new List<Entity>();
	private List<Entity> allLivingHumans = new List<Entity>();
	private LevelLoading levelLoading;
	//Victory, defeat and reset management.
	private bool gameFinished = false;
	private bool gameStarted = false;
	public bool IsFinished{ get { return gameFinished; } }
	public bool GameStarted{ get { return gameStarted; } }
	[SerializeField]
	[EventRef]
	private String guiEvent;
	public String GuiEvent { get { return guiEvent; } }

	private int unitsDeployed = 0;
	public int UnitsDeployed { get { return unitsDeployed; } }
	public List<Entity> AllEntities { get { return allEntities; } }
	public List<Entity> AllLivingEntities { get { return allLivingEntities; } }
	/// <summary>
	/// The dead lists are built on each access with FindAll, so each call returns a new list.
	/// </summary>
	public List<Entity> AllDeadEntities { get { return allEntities.FindAll (entity => entity.isDead ()); } }
	public List<Entity> AllZombies { get { return allZombies; } }
	public List<Entity> AllLivingZombies { get { return allLivingZombies; } }
	public List<Entity> AllDeadZombies { get { return allZombies.FindAll (zombie => zombie.isDead()); } }
	public List<Entity> AllHumans { get { return allHumans; } }
	public List<Entity> AllLivingHumans { get { return allLivingHumans; } }
	public List<Entity> AllDeadHumans { get { return allHumans.FindAll (human => human.isDead ()); } }

	void Awake() {
		instance = this;
	}

	// Use this for initialization
	void Start() {
		RuntimeManager.GetBus ("bus:/SFXS").setVolume (PlayerPrefs.GetFloat ("sfx", 1.0f));
		RuntimeManager.GetBus ("bus:/Music").setVolume (PlayerPrefs.GetFloat ("music", 1.0f));
		levelLoading = FindObjectOfType<LevelLoading> ();
		objectivesController = FindObjectOfType<GameObjectivesController> ();
		InitializeDmgPopup();
		AttacksParameters a = AttacksParameters.Instance;

		NotificationCenterCS.DefaultCenter.AddObserver (this, "OnGameStarted");
		NotificationCenterCS.DefaultCenter.AddObserver (this, "OnObjectivePassed");
		NotificationCenterCS.DefaultCenter.AddObserver (this, "OnObjectiveFailed");
		NotificationCenterCS.DefaultCenter.AddObserver (this, "OnEndPointReached");
		NotificationCenterCS.DefaultCenter.AddObserver (this, "OnNoMoreUnitsAvailable");
		NotificationCenterCS.DefaultCenter.AddObserver (this, "OnUnitDeployed");
		NotificationCenterCS.DefaultCenter.AddObserver (this, "OnRewardClaimed");
		StartCoroutine (checkForEntitiesPeriodically ());
	}

	/// <summary>
	/// Makes sure the damage popup's parent object is a world-space text canvas: the Canvas and
	/// scaler are added only once, with a 0.1 scale, the "Messages" sorting layer at order -1, and
	/// 10 dynamic pixels per unit for sharper text. The popup is restored in both cases.
	/// </summary>
	private void InitializeDmgPopup () {
		DamagePopup partD = DamagePopup.GetNormalDamageInstance ();
		GameObject textCanvas = partD.transform.parent.gameObject;
		if(textCanvas.GetComponent<Canvas>() == null) {
			Canvas canvas = textCanvas.AddComponent<Canvas> ();
			UnityEngine.UI.CanvasScaler scaler = textCanvas.AddComponent<UnityEngine.UI.CanvasScaler> ();

			textCanvas.transform.localScale = new Vector3 (0.1f, 0.1f, 1.0f);
			canvas.sortingLayerName = "Messages";
			canvas.sortingOrder = -1;
			scaler.dynamicPixelsPerUnit = 10.0f;
		}
		partD.Restore ();
	}

	private IEnumerator checkForEntitiesPeriodically() {
		while (this != null) {
			allEntities.Clear();
			allEntities.AddRange(FindObjectsOfType<Entity> ());
			allLivingEntities.Clear ();
			allZombies.Clear ();
			allLivingZombies.Clear ();
			allHumans.Clear ();
			allLivingHumans.Clear ();
			// An entity is a zombie when it is not an enemy and has not reached the end point, and
			// a human when it is an enemy, so zombies that reached the end drop out of every list
			// except allEntities and allLivingEntities.
			foreach (Entity entity in allEntities) {
				if (entity.isAlive ()) {
					allLivingEntities.Add (entity);
					if (!entity.IsEnemy && !entity.EndReached) {
						allZombies.Add (entity);
						allLivingZombies.Add (entity);
					}
					if (entity.IsEnemy) {
						allHumans.Add (entity);
						allLivingHumans.Add (entity);
					}
				} else {
					if (!entity.IsEnemy && !entity.EndReached) {
						allZombies.Add (entity);
					}
					if (entity.IsEnemy) {
						allHumans.Add (entity);
					}
				}

			}
			// Waits between 0.03 and 0.06 seconds. The random factor spreads out the refreshes,
			// and because WaitForSeconds uses scaled time, the lists stop refreshing while the
			// game is paused at timeScale 0.
			yield return new WaitForSeconds (ENTITY_CHECK_WAITING_TIME * (1 + UnityEngine.Random.value));
		}
	}

	/// <summary>
	/// Es menos costoso chequear cuantas entidades hay que llamar FindObjectsOfType cada vez que necesitamos algo.
	/// </summary>
	public const float ENTITY_CHECK_WAITING_TIME = 0.03f;

	private bool alreadySleeping = false;
	public const float superSleepSpeed = 0.05f, sleepSpeed = 0.5f;
	public const float superSleepWaitTime = 2f, sleepSpeedWaitTime = 0.05f;

	/** Loading process**/
	private AsyncOperation asyncLoading;
	/// <summary>
	/// While a scene is loading, Escape is ignored. When activation is held back, Unity stops the
	/// load progress at 0.9, so reaching 0.9 means the scene is ready to be shown.
	/// </summary>
	void Update () {
		if (asyncLoading != null) {
			if (asyncLoading.progress >= 0.9f) {
				levelLoading.StopMusic ();
				asyncLoading.allowSceneActivation = true;
			}
		} else if (Input.GetKeyDown (KeyCode.Escape)) {
			OnEscapePressed ();
		}
	} 

	public void CaptureScreen() {
		if (Input.GetKeyDown (KeyCode.F1))
			ScreenCapture.CaptureScreenshot ("D:\\Usuario\\TRABAJO\\Estudio\\Not So Dead\\Capturas etc\\Niveles EVA2017\\" + levelLoading.LevelSelected.name + ".png");
	}

	/// <summary>
	/// Returns early when a load is already running, so a second press cannot start another load.
	/// The time scale is reset so a paused or fast game does not carry over.
	/// </summary>
	public void ExitGame() {
		if (asyncLoading != null) {
			return;
		}
		Time.timeScale = 1f;
		SetExitToLevelSelect ();
	}

	/** Loading process**/
	private void LoadLevelAsync () {
		asyncLoading = SceneManager.LoadSceneAsync ("LevelSelector");
		asyncLoading.allowSceneActivation = false;
		GameObject loadingPanelGameObject = LoadingPanelController.Instance.gameObject;
		if(loadingPanelGameObject != null) {
			loadingPanelGameObject.SetActive (true);
		}
	}

	private void SetExitToLevelSelect () {
		Hashtable ht = new Hashtable ();
		LoadLevelAsync ();
	}

	/// <summary>
	/// Stores the level name and an "ExitToUnitSend" pass-data entry before loading, so the level
	/// selector can read them when it starts.
	/// </summary>
	private void SetExitToUnitSend(string levelName) {
		Hashtable ht = new Hashtable ();
		PassData.createPassData ("ExitToUnitSend");
		PlayerPrefs.SetString ("LevelSelected", levelName);
		LoadLevelAsync ();
	}

	public void OnEscapePressed () {
		playSound ();
		pauseGame ();
		OpenSettingPanel ();
	}

	/// <summary>
	/// When units were recorded for this attempt, they are handed to the reloaded scene through
	/// pass data under "UnitsSet".
	/// </summary>
	public void RetryGame() {
		if(this.unitsOriginallySet != null) {
			Hashtable ht = new Hashtable ();
			ht.Add ("UnitsSet", UnitsOriginallySet);

			PassData.createPassData ("UnitsSet", ht);
		}
		ReloadScene ();
	}



	public void ReloadScene () {
		Time.timeScale = 1f;
		levelLoading.StopMusic ();
		SceneManager.LoadScene (SceneManager.GetActiveScene ().name);
	}

	/// <summary>
	/// Uses the numeric LevelNumber: levels numbered below 75 save the next level's name and reload
	/// this scene; any other level goes to the GameOver scene.
	/// </summary>
	public void GoToNextLevel () { 
		Time.timeScale = 1f;
		if (float.Parse(levelLoading.LevelSelected.LevelNumber) < 75) {
			PlayerPrefs.SetString ("LevelSelected", levelLoading.LevelSelected.NextLevelName);
			this.ReloadScene ();
		} else {
			GoToGameOverLevel ();
		}
	}

	/// <summary>
	/// Only one hit slow-motion runs at a time, and this call always requests the normal, non-super
	/// version.
	/// </summary>
	public void SleepOnPositiveHit(Entity entityHit) {
		bool superSleep = false;
		if (!alreadySleeping) {
			StartCoroutine (SleepOnPositiveHitCoroutine (superSleep));
		}
	}

	/// <summary>
	/// Slow-motion is skipped while the game is fast-forwarded (timeScale above 1). The wait uses
	/// real time because at timeScale 0.5 a scaled 0.05 s wait would last twice as long. After 0.05
	/// s, RestoreSpeed(false) returns to normal speed at once, unless the player paused meanwhile.
	/// </summary>
	private IEnumerator SleepOnPositiveHitCoroutine(bool superSleep) {
		if (!superSleep && Time.timeScale > 1) {
			yield break;
		}
		alreadySleeping = true;
		if (!IsPaused) {
			Time.timeScale = superSleep ? superSleepSpeed : sleepSpeed;
		}

		yield return new WaitForSecondsRealtime (superSleep ? superSleepWaitTime : sleepSpeedWaitTime);
		alreadySleeping = false;
		RestoreSpeed(superSleep);
	}


	public void GoToGameOverLevel() {
		ResetAssetsIfNecessary ();
		levelLoading.StopMusic ();
		SceneManager.LoadScene ("GameOver");
	}

	public void OnGameStarted() {
		gameStarted = true;
	}

	/// <summary>
	/// gameFinished starts true and is ANDed with every objective, so it stays true only when each
	/// mandatory objective has passed. Example: two mandatory objectives passed and one optional
	/// objective unpassed gives finished with objectivesDone = 2.
	/// </summary>
	public void OnObjectivePassed() {
		if (IsFinished) {
			return;
		}
		gameFinished = true;
		int objectivesDone = 0;
		levelLoading.LevelSelected.Objectives.ForEach ((Objective obj) => {
			gameFinished &= obj.Optional || obj.Passed;
			objectivesDone += obj.Passed ? 1 : 0;
		});
		if (IsFinished) {
			if(Time.timeScale > 1) {
				RestoreSpeed ();
			}
			// The Passed flag is read before the reward is claimed and progress is saved.
			// ClaimReward runs before SaveLevelProgress, so its FirstRewardClaimed change is
			// already set when progress is persisted.
			bool firstTime = levelLoading.LevelSelected.LevelProgress.Passed;
			ClaimReward();
			SaveLevelProgress (objectivesDone);
			LogLevelFinished (true, objectivesDone, firstTime);
			NotificationCenterCS.DefaultCenter.PostNotification (this, "OnGameFinished");
		}
	}




	private void LogLevelFinished (bool passed, int objectivesDone, bool firstTime) {
		LevelData levelData = levelLoading.LevelSelected;
	}

	/// <summary>
	/// Builds a list of entries like "name.level, " for each deployed unit, and keeps the trailing
	/// separator.
	/// </summary>
	private string getUnitsUsed () {
		string unitsUsed = String.Empty;
		List<UnitDetail> unitDetails = slotsController.getUnitDetails ();
		foreach (UnitDetail ud in unitDetails) {
			unitsUsed += ud.EntityDataRelated.name + "." + GameProgress.getGameProgress ().getUnitImprovement (ud.EntityDataRelated).Level + ", ";
		}
		return unitsUsed;
	}

	public void ClaimReward() {
		LevelProgress progress = levelLoading.LevelSelected.LevelProgress;
		LevelReward reward;
		RewardBox prefab;
		// Once the first-time reward has been claimed, later wins give the regular reward and use
		// the regular box prefab.
		if (progress.FirstRewardClaimed) {
			reward = levelLoading.LevelSelected.Reward;
			prefab = rewardPrefab;
		} else {
			reward = levelLoading.LevelSelected.RewardFirstTime;
			prefab = firstTimeRewardPrefab;
		}
		// When there is no reward, or it is empty, or the level's first reward comes from outside
		// while still unclaimed, no box is shown and the victory screen follows after 1.5 s.
		// Otherwise the reward box posts OnRewardClaimed, and that handler shows the screen.
		if ( reward == null || reward.ResourcesToAdd == null || reward.UnitsToAdd == null || 
			( ( reward.ResourcesToAdd.Count == 0 && reward.UnitsToAdd.Count == 0 ) || ( levelLoading.LevelSelected.OutsideReward && !progress.FirstRewardClaimed ) ) ) {
			StartCoroutine (CleanScreen (true, 1.5f));
		} else {
			progress.FirstRewardClaimed = true;
			RewardBox rewardBox = Instantiate (prefab);
			rewardBox.FlashImage = flashImg;
			rewardBox.Reward = reward;
			reward.ClaimReward ();
		}
	}

	public void OnRewardClaimed(NotificationCenterCS.Notification notification) {
		// The sender is the reward box. The victory screen waits for the box's fade-out plus two
		// more seconds.
		StartCoroutine (CleanScreen (true, ((RewardBox) notification.sender).FadeOutDuration + 2f));
	}

	/// <summary>
	/// Only a failed mandatory objective ends the game. A failed optional objective is ignored
	/// here.
	/// </summary>
	public void OnObjectiveFailed(NotificationCenterCS.Notification notification) {
		Objective objFailed = (Objective)notification.data ["Objective"];
		if (!objFailed.Optional) {
			MakeDefeat ();
		}
	}

	public void OnUnitDeployed(NotificationCenterCS.Notification notification) {
		EntityData entityDeployed = (EntityData)notification.data ["EntityData"];
		unitsDeployed++;
	}

	public void ResetAssetsIfNecessary () {
	}

	public void OnEndPointReached(NotificationCenterCS.Notification notification) {
	}

	/// <summary>
	/// Running out of units is a defeat only when the mandatory objectives are not yet complete
	/// (average progress below 1).
	/// </summary>
	public void OnNoMoreUnitsAvailable() {
		if (objectivesController.Progress < 1) {
			MakeDefeat ();
		}
	}


	/// <summary>
	/// With store true, each zombie is announced as having reached the end point and is ended
	/// through entityEnd. With store false, it is simply destroyed. CleanScreen always uses store
	/// true.
	/// </summary>
	private void CleanUnitsOnScreen(bool store = false) {
		List<Entity> zombies = Entity.findAllZombies ();
		if (store) {
			foreach (Entity zombie in zombies) {
				NotificationCenterCS.DefaultCenter.PostNotification (zombie, "OnEndPointReached");
				zombie.entityEnd ();
			}
		} else {
			foreach (Entity zombie in zombies) {
				Destroy (zombie.gameObject);
			}
		}
	}

	/// <summary>
	/// Shares the IsFinished guard with OnObjectivePassed, so whichever outcome comes first wins
	/// and later notifications are ignored.
	/// </summary>
	private void MakeDefeat() {
		if (IsFinished) {
			return;
		}
		gameFinished = true;
		LogLevelFinished (false, 0, levelLoading.LevelSelected.LevelProgress.Passed);
		NotificationCenterCS.DefaultCenter.PostNotification (this, "OnGameFinished");
		StartCoroutine (CleanScreen (false, 1.5f));
	}

	/**
	Coroutine que limpia la pantalla y muestra el resultado de la partida.
	*/
	private IEnumerator CleanScreen (bool victory, float waitTime = 1.5f) {
		// This is a scaled-time wait. The time scale is reset to 1 only afterwards, so any
		// slow-motion or fast-forward still running lengthens or shortens the delay.
		yield return new WaitForSeconds (waitTime);
		CleanUnitsOnScreen (true);
		Time.timeScale = 1f;
		if (victory) {
			LevelData nextLevel = levelLoading.LevelSelected.NextLevel;
			// With no next level, the improvements are treated as not reached.
			bool areImprovementsReached = nextLevel == null ? false : GameProgress.getGameProgress ().areUnitImprovementsReached (nextLevel.ImprovementRequirements);
			finishedGameController.showVictory (areImprovementsReached);
		}
		else {					
			finishedGameController.showDefeat ();
		}
	}

	/// <summary>
	/// Best time and fewest units keep the better value, best objective count keeps the maximum,
	/// and the totals add this run. A stored MinUnitsUsed of 0 is read as unset and replaced by
	/// 10000. Example: stored 0 and 7 deployed gives 7; stored 5 and 7 deployed keeps 5. Every
	/// following level is then unlocked, and everything is saved.
	/// </summary>
	private void SaveLevelProgress (int objectivesDone) {
		LevelProgress levelProgress = levelLoading.LevelSelected.LevelProgress;
		levelProgress.BestTime = Mathf.Min (TimeEventsManager.Instance.TimePlayed, levelProgress.BestTime);
		levelProgress.MinUnitsUsed = Mathf.Min (unitsDeployed, levelProgress.MinUnitsUsed > 0 ? levelProgress.MinUnitsUsed : 10000);
		levelProgress.ObjectivesDone = Mathf.Max (objectivesDone, levelProgress.ObjectivesDone);
		levelProgress.TotalTimePlayed += TimeEventsManager.Instance.TimePlayed;
		levelProgress.TotalUnitsUsed += unitsDeployed;

		List<LevelData> nextLevels = levelLoading.LevelSelected.NextLevels;
		if (nextLevels != null && nextLevels.Count > 0) {
			nextLevels.ForEach (nextLevel => nextLevel.LevelProgress.Locked = false);
		}

		Persister.SaveConquestProgress ();
	}


	/*****************************
	 * Pausado/Velocidad
	*****************************/
	[SerializeField]
	private Toggle speedToggle;
	private bool paused = false;

	public bool IsPaused { get { return paused; } }
	/// <summary>
	/// Switches between paused (timeScale 0) and normal speed (1). Fast-forward is never resumed,
	/// and the speed toggle is always switched off.
	/// </summary>
	public void pauseGame()
	{
		speedToggle.isOn = false;

		if (paused)
		{
			paused = false;
			Time.timeScale = 1f;
		}
		else
		{
			paused = true;
			Time.timeScale = 0;
		}
	}

	/// <summary>
	/// The panel's current visibility decides the direction. Opening shows the masks, stops deploy
	/// slot canvases from drawing on top, locks the mission toggle and sends droppables behind.
	/// Closing undoes each of these steps.
	/// </summary>
	public void OpenSettingPanel()
	{
		bool activeState = settingsScreen.activeSelf;
		if (!activeState)
		{
			SetMask (true);
			List<SlotDeploy> slotsDeploy = new List<SlotDeploy> (FindObjectsOfType<SlotDeploy> ());
			slotsDeploy.ForEach (obj => obj.GetComponent<Canvas> ().overrideSorting = false);
			missionTgl.interactable = false;
			DroppableInGame.SendDropablesToTheBack ();
		}
		else
		{
			SetMask(false);
			List<SlotDeploy> slotsDeploy = new List<SlotDeploy> (FindObjectsOfType<SlotDeploy> ());
			slotsDeploy.ForEach (obj => obj.GetComponent<Canvas> ().overrideSorting = true);
			missionTgl.interactable = true;
			DroppableInGame.SendDropablesToTheFront ();
		}
		settingsScreen.SetActive(!activeState);
	}

	public void SetMask(bool value) {
		screenMask.SetActive (value);
		gameMask.SetActive (value);
	}

	/// <summary>
	/// The toggle picks 3x or 1x speed, and either choice clears the paused flag.
	/// </summary>
	public void speedChange(bool value)
	{
		if(!value)
		{
			Time.timeScale = 1f;
		}
		else
		{
			Time.timeScale = 3f;
		}
		paused = false;
	}

	/// <summary>
	/// Does nothing while paused, so a pending slow-motion or victory restore cannot unpause the
	/// game. The slow path tweens timeScale to 1 over one second. SetUpdate(true) makes the tween
	/// run on unscaled time, so it does not crawl while timeScale is low.
	/// </summary>
	public void RestoreSpeed(bool slowly = false) {
		if (IsPaused) {
			return;
		}
		float speed = 1f;
		if(slowly) {
			DOTween.To(() => Time.timeScale, pNewValue => {Time.timeScale = pNewValue; }, speed, 1f).
			SetUpdate(true).
			OnComplete(() =>{
				paused = false;
				speedToggle.isOn = false;
				}).
			SetEase (Ease.InQuad);
		}
		else {
			Time.timeScale = speed;
			paused = false;
			speedToggle.isOn = false;
		}
	}

	public void playSound () {
		RuntimeManager.PlayOneShot(GuiEvent, Camera.main.transform.position);
	}
}
