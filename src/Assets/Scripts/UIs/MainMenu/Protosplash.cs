/*
 * Splash screen that backs up the unit and resource inventories on Awake. It quits on Escape, and
 * on any other key starts loading the "Game" scene asynchronously with activation held back.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Protosplash : MonoBehaviour {
    public GameObject loadingPanel;
    private AsyncOperation asyncLoading;
    void Awake(){
        UnitsInventory.getUnitsInventory().Backup();
        ResourcesInventory.getResourcesInventory().Backup();
    }
	void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            ExitGame();
        }
        else if (Input.anyKeyDown && asyncLoading == null) {
            GoToGame();
        }
        if (asyncLoading != null) {
            // With allowSceneActivation false, Unity holds async progress at 0.9, so reaching it
            // means loading is done and activation can be allowed.
            if (asyncLoading.progress >= 0.9f) {
                asyncLoading.allowSceneActivation = true;
            }
        }
    }

    public void ExitGame() {
        Application.Quit();
    }

    public void GoToGame() {
        // The level name is stored under the "LevelSelected" key before the scene load begins.
        PlayerPrefs.SetString("LevelSelected", "Level01");
        asyncLoading = SceneManager.LoadSceneAsync("Game");
        asyncLoading.allowSceneActivation = false;
        if (loadingPanel != null) {
            loadingPanel.SetActive(true);
        }
    }
}
