/*
 * Sets up one level button on the map. SetLevel fills its label, stars, requirement panel and
 * sprite from a LevelData, and decides whether it can be pressed. OnClick stores the chosen level
 * name in PlayerPrefs and starts loading the Game scene in the background with activation held
 * back. Update then allows activation once progress reaches 0.9, the value Unity stops at while
 * activation is disallowed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelStarter : MonoBehaviour
{
    public Button button;
    public Text text;
    public Text starsText;
    public List<ObjectiveIndicator> starsList;
    public Image containerImage;

    public Sprite normalLvlButtonSprite;
    public Sprite puzzleLvlButtonSprite;
    public Sprite proceduralLvlButtonSprite;
    public Sprite bossLvlButtonSprite;

    public LevelUnitRequirements unitRequirementsContainer;

    LevelData level;
    TransitionBtn transitionBtn;
    AsyncOperation asyncLoading;

    // Update is called once per frame
    void Update()
    {
        if (asyncLoading != null && asyncLoading.progress >= 0.9f)
        {
            asyncLoading.allowSceneActivation = true;
        }
    }

    public void SetLevel(LevelData level, TransitionBtn transitionBtn = null)
    {
        this.level = level;
        this.transitionBtn = transitionBtn;
        string levelName = level.DisplayName;
        LevelProgress levelProgress = level.LevelProgress;

        button.name = levelName + "Btn";
        text.text = level.LevelNumber;

        // Shows XX when the level has no progress record.
        starsText.text = "Stars " + (levelProgress != null ? levelProgress.ObjectivesDone.ToString() : "XX");

        unitRequirementsContainer.SetLevel(level);

        if (!levelProgress.Passed)
        {
            // Unpassed levels pick a sprite by priority: boss first, then all-fixed puzzle, then
            // procedural, otherwise normal.
            button.image.sprite = level.IsBossLevel ? bossLvlButtonSprite : level.AllFixed ? puzzleLvlButtonSprite : level.IsProcedural ? proceduralLvlButtonSprite : normalLvlButtonSprite;
        }
        else
        {
            int index = 0;
            // Mandatory objectives sort before optional ones, so the first ObjectivesDone
            // indicators are the ones marked done; e.g. with 3 objectives and 2 done, indicators 0
            // and 1 are marked done and indicator 2 is not.
            level.Objectives.Sort(delegate (Objective x, Objective y)
            {
                return !x.Optional && y.Optional ? -1 : x.Optional && !y.Optional ? 1 : 0;
            });
            foreach (Objective objective in level.Objectives)
            {
                ObjectiveIndicator objectiveIndicator = starsList[index];
                if (objectiveIndicator != null)
                {
                    objectiveIndicator.setObjectiveInStars(objective, index < levelProgress.ObjectivesDone);
                }
                else
                {
                    objectiveIndicator.gameObject.SetActive(false);
                }
                index++;
            }
        }

        // Pressable only when the level is unlocked and the player's unit improvements meet the
        // level's requirements.
        button.interactable = !levelProgress.Locked && GameProgress.getGameProgress().areUnitImprovementsReached(level.ImprovementRequirements);
    }

    public void OnClick()
    {
        PlayerPrefs.SetString("LevelSelected", level.name);

        asyncLoading = SceneManager.LoadSceneAsync("Game");
        // Held back here and released by Update, so the loading panel below can show while the
        // scene loads.
        asyncLoading.allowSceneActivation = false;

        GameObject gObj = LoadingPanelController.Instance.gameObject;
        if (gObj != null)
        {
            gObj.SetActive(true);
        }

        FMODUnity.RuntimeManager.GetBus("bus:/Music").stopAllEvents(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }
}
