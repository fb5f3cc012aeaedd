/*
 * Builds the level list. Start clears btnsContainer, loads every LevelData under Resources/Levels
 * and adds one button per level that asks MainMenuController to load that level by asset name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelSelectionController : MonoBehaviour {
    public Transform btnsContainer;
    public LevelStarter levelBtnPrefab;

    private MainMenuController mainMenuController;

    void Start() {
        mainMenuController = FindObjectOfType<MainMenuController>();
        cleanExistingSlot();
        LevelData[] levelDatas = Resources.LoadAll<LevelData>("Levels/");
        LevelStarter starter;
        foreach (LevelData levelData in levelDatas) {
            starter = Instantiate(levelBtnPrefab);
            string name = levelData.DisplayName;
            string levelName = levelData.name;
            starter.name = name + "Btn";
            starter.text.text = name;
            // The lambda captures the per-iteration levelName, so each button loads its own level.
            // It passes the asset name, not DisplayName.
            starter.button.onClick.AddListener(() => { mainMenuController.GoToLevel(levelName);});
            // SetParent keeps world placement here, so the scale is reset to one right after.
            starter.transform.SetParent(btnsContainer);
            starter.transform.localScale = Vector3.one;
        }
    }

    void Update() {
    }

    public void cleanExistingSlot() {
        foreach (Transform child in btnsContainer) {
            Destroy(child.gameObject);
        }
    }
}
