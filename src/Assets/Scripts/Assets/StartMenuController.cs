/*
 * Runs the start menu on top of the base menu behaviour. Clicking conquest starts loading the
 * "LevelSelector" scene in the background, holds back its activation and shows the shared loading
 * panel. Update then releases the scene once loading is far enough along. Language changes refresh
 * the three button labels.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StartMenuController : MenuController, LanguageManager.ILanguageChange
{
	[SerializeField]
	private TransitionBtn conquestTransition;
	[SerializeField]
	private RegionMenuController regionController;
	[SerializeField]
	private LevelMenuController levelController;

	[SerializeField]
	private Text multiplayerTxt;
	[SerializeField]
	private Text conquestTxt;
	[SerializeField]
	private Text graveyardTxt;

	[SerializeField]
	private GameObject graveyardBtn;                  //Temporal, graveyard está desactivado porque no está implementado y no funciona todavía

	private AsyncOperation asyncLoading;


	protected override void Start()
	{
		base.Start();
		// Until a region has been saved under "RegionSelected", the conquest button's transition
		// goes to the region menu instead of its configured target.
		if (!PlayerPrefs.HasKey("RegionSelected"))
		{
			conquestTransition.ToGO = regionController;
		}

		graveyardBtn.SetActive(false);                  //Temporal, graveyard está desactivado porque no está implementado y no funciona todavía
	}

	protected override void Update()
	{
		base.Update();

		// While allowSceneActivation is false, Unity stops the reported progress at 0.9, so
		// reaching it means the scene is loaded and only waits to be activated.
		if (asyncLoading != null && asyncLoading.progress >= 0.9f)
		{
			asyncLoading.allowSceneActivation = true;
		}
	}

	public override void OnLanguageChanged()
	{
		base.OnLanguageChanged();
		Lang currentLang = LanguageManager.Instance.GetLang();
		conquestTxt.text = currentLang.getString("StartMenu_Conquest");
		multiplayerTxt.text = currentLang.getString("StartMenu_Multiplayer");
		graveyardTxt.text = currentLang.getString("StartMenu_Graveyard");
	}

	public void OnConquestClick()
	{
		asyncLoading = SceneManager.LoadSceneAsync("LevelSelector");
		asyncLoading.allowSceneActivation = false;
		GameObject loadingPanel = LoadingPanelController.Instance.gameObject;
		if(loadingPanel != null)
		{
			loadingPanel.SetActive(true);
		}
	}


}
