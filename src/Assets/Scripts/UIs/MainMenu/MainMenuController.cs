/*
 * Drives the main menu. Awake loads saved game data and backs up the unit and resource
 * inventories, and Start launches the progress-check coroutines. GoToLevel starts an asynchronous
 * load of the Game scene, which Update lets activate once loading is ready. Escape quits the
 * application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour {
    public GameObject loadingPanel;
    private AsyncOperation asyncLoading;

    private Canvas messageCanvas;

    /// <summary>
    /// LoadGameData runs first so the Backup calls act on the loaded inventories.
    /// </summary>
    void Awake() {
        Persister.LoadGameData();
        UnitsInventory.getUnitsInventory().Backup();
        ResourcesInventory.getResourcesInventory().Backup();
    }

    void Start() {
        StartCoroutine(UnitsInventory.getUnitsInventory().checkUnitCreated(0f));
        StartCoroutine(GameProgress.getGameProgress().checkUnitImproved(0f));
        StartCoroutine(GameProgress.getGameProgress().checkGeneralImprovementDone(0f));

        messageCanvas = GameObject.Find("Canvas Messages").GetComponent<Canvas>();
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            ExitGame();
        }
        // While allowSceneActivation is false, Unity halts async progress at 0.9. Reaching 0.9
        // therefore means the scene is loaded and waiting to be switched in.
        if (asyncLoading != null && asyncLoading.progress >= 0.9f) {
                asyncLoading.allowSceneActivation = true;
        }
    }

    public void ExitGame() {
        Application.Quit();
    }

    public void GoToPositiveBonus() {
        SceneManager.LoadScene("Positive Bonues test");
    }

    public void GoToNegativeBonus() {
        SceneManager.LoadScene("Negative Bonus test");
    }
    
    public void GoToUnitsTest() {
        SceneManager.LoadScene("Units test");
    }

    public void GoToLevel(string level) {
        Lang l = LanguageManager.Instance.GetLang();
        // A level starts only when getUnitsAmount(true) is above zero. Otherwise a localized
        // message is shown on the message canvas.
        if (UnitHelper.getUnitsAmount(true) > 0) {
            PlayerPrefs.SetString("LevelSelected", level);
            asyncLoading = SceneManager.LoadSceneAsync("Game");
            asyncLoading.allowSceneActivation = false;
            loadingPanel.SetActive(true);
        }
        else {
            ShowMessage.createMessage(l.getString("Send_SpaceLeft"), messageCanvas);
        }
    }
}
