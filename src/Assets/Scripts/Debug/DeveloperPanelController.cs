/*
 * Debug panel that lists every level and every unit improvement in two dropdowns, loads the chosen
 * level, and switches improvements on or off on the spot. Start fills both dropdowns from the
 * ConquestProgress and School singletons. The click handlers look up the cached lists by the
 * dropdown's value, so the options must stay in the same order as those lists. The level loads
 * asynchronously, with activation held back until Update sees the load ready.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DeveloperPanelController : MonoBehaviour
{
    [SerializeField] Dropdown lvlDropdown;
    [SerializeField] Dropdown improvementsDropdown;

    ConquestProgress conqProg;

    GameProgress gp;

    List<LevelProgress> levels;

    string[] levelNames;

    List<UnitImprovement> allUnitImprovements;

    string[] unitImprovementsNames;

    AsyncOperation asyncLoading;

    // Use this for initialization
    IEnumerator Start () {
        // Resumes at the end of the first frame, after the Start calls of objects already in the
        // scene, and only then reads the singletons.
        yield return new WaitForEndOfFrame();
        conqProg = ConquestProgress.Instance;
        levels = conqProg.LevelsProgress;

        int lvlCount = levels.Count;
        levelNames = new string[lvlCount];
        for (int i = 0; i < lvlCount; i++)
        {
            levelNames[i] = levels[i].Level.name;
        }

        lvlDropdown.ClearOptions();
        lvlDropdown.AddOptions(new List<string>(levelNames));

        gp = GameProgress.getGameProgress();

        allUnitImprovements = School.Instance.getAllUnitsImprovements();
        unitImprovementsNames = new string[allUnitImprovements.Count];
        // The names array is sized once here, so UpdateImprovementNames relies on the improvement
        // list keeping this count.
        UpdateImprovementNames();
    }

    void Update()
    {
        // Unity holds an async load at 0.9 progress while activation is disallowed, so reaching
        // 0.9 means the scene is ready to switch.
        if (asyncLoading != null && asyncLoading.progress >= 0.9f)
        {
            asyncLoading.allowSceneActivation = true;
        }
    }

    private void UpdateImprovementNames()
    {
        int iCount = allUnitImprovements.Count;
        for (int i = 0; i < iCount; i++)
        {
            UnitImprovement uImprovement = allUnitImprovements[i];
            unitImprovementsNames[i] = uImprovement.name + (uImprovement.isDone() ? " (Unlocked)" : " (Locked)");
        }
        // Called after every lock or unlock, so the labels show the new state.
        improvementsDropdown.ClearOptions();
        improvementsDropdown.AddOptions(new List<string>(unitImprovementsNames));
    }

    public void GoToLvlClick ()
    {
        string lvlName = levelNames[lvlDropdown.value];
        // The chosen level's name is handed to the Game scene through PlayerPrefs under
        // "LevelSelected".
        PlayerPrefs.SetString("LevelSelected", lvlName);
        asyncLoading = SceneManager.LoadSceneAsync("Game");
        asyncLoading.allowSceneActivation = false;
        GameObject loadingPanel = LoadingPanelController.Instance.gameObject;
        if (loadingPanel != null)
        {
            loadingPanel.SetActive(true);
        }
        FMODUnity.RuntimeManager.GetBus("bus:/Music").stopAllEvents(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    public void UnlockClick ()
    {
        UnitImprovement ui = allUnitImprovements[improvementsDropdown.value];
        if (!ui.isDone())
        {
            gp.immediateImprovement(ui);
            // Improvements at level 1 or below also unlock the unit itself; higher levels only
            // change the improvement.
            if (ui.Level <= 1)
            {
                UnitLocks.getUnitLocks().unlock(ui.EntityRelated);
            }

            UpdateImprovementNames();
        }
    }

    public void LockClick ()
    {
        UnitImprovement ui = allUnitImprovements[improvementsDropdown.value];
        if (ui.isDone())
        {
            gp.removeImprovement(ui);
            // Mirrors UnlockClick: removing an improvement at level 1 or below locks its unit
            // again.
            if (ui.Level <= 1)
            {
                UnitLocks.getUnitLocks().lockUnit(ui.EntityRelated);
            }

            UpdateImprovementNames();
        }
    }
}
