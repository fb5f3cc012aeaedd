/*
 * Shows one level objective as a star toggle plus localized text. Optional objectives use the
 * small star and the optional font size, and main objectives use the big star; the other star is
 * hidden. setObjectiveInMenu takes a level and a passed flag from the caller, setObjectiveInGame
 * reads the level being loaded and the objective's own Passed, and setObjectiveInStars sets only
 * the star. One of these must run before setPass, because each picks the toggle that setPass
 * drives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveIndicator : MonoBehaviour
{
    [SerializeField]
    private GameObject smallStar;

    [SerializeField]
    private GameObject bigStar;

    [SerializeField]
    private Text objectiveText;

    [SerializeField]
    private int optionalObjectiveFontSize;

    [SerializeField]
    private int mainObjectiveFontSize;

    /// <summary>
    /// Holds the Toggle of whichever star the last setup call chose.
    /// </summary>
    private Toggle toggle;
    private Objective objective;

    public Objective Objective
    {
        get { return objective; }
    }

    public void setPass(bool passed = true)
    {
        toggle.isOn = passed;
    }

    public void setObjectiveInMenu(Objective objective, bool passed,LevelData levelSelected)
    {
        this.objective = objective;
        // Only deactivates the unused star and never reactivates it, so it assumes a fresh
        // indicator per objective.
        if (objective.Optional)
        {
            bigStar.SetActive(false);
            toggle = smallStar.GetComponent<Toggle>();
            objectiveText.fontSize = optionalObjectiveFontSize;
        }
        else
        {
            smallStar.SetActive(false);
            toggle = bigStar.GetComponent<Toggle>();
            objectiveText.fontSize = mainObjectiveFontSize;
        }

        // Texts come from the current language. "@1" and "@2" in a template are replaced with
        // values from the objective.
        Lang lang = LanguageManager.Instance.GetLang();

        switch (objective.Type)
        {
            case ObjectiveType.KILL_ALL:
                objectiveText.text = lang.getString("Objective_KillAll");
                break;
            case ObjectiveType.KILL_TARGETS:
                objectiveText.text = lang.getString(objective.DisplayNameKey);
                break;
            case ObjectiveType.ZOMBIE_DEPLOYED:
                // For example, a Param1 of 3 turns "@1" into "3".
                objectiveText.text = lang.getString("Objective_WinUsingLimitedUnits").Replace("@1", objective.Param1.ToString());
                break;
            case ObjectiveType.KILL_MORE_THAN:
                objectiveText.text = lang.getString("Objective_KillMoreThan").Replace("@1", objective.Param1.ToString());
                break;
            case ObjectiveType.DESTROY_ORDER:
                // Resolves the ordered targets against the layout of the level passed in, not the
                // level being loaded.
                objectiveText.text = lang.getString("Objective_DestroyInOrder")+ objective.getOrderedTargetsAsTextFromLevelLayout(levelSelected.LevelLayout);
                break;
            case ObjectiveType.DESTROY_BEFORE_TIME:
                Dictionary<string, int> dic = new Dictionary<string, int>();
                string resolve = objective.getTargetsAsTextFromLevelLayout(levelSelected.LevelLayout, out dic);
                // "@2" gets the time limit from Param1 and "@1" gets the target text, so a
                // template can place them in either order.
                objectiveText.text = lang.getString("Objective_DestroyBeforeTime").Replace("@2", objective.Param1.ToString()).Replace("@1", resolve);
                break;
            case ObjectiveType.ZOMBIE_COMBINATION:
                objectiveText.text = lang.getString("Objective_ZombieCombination");
                // Each entity name is appended followed by ", ".
                objective.Entities.ForEach(entity =>
                {
                    objectiveText.text += entity.EntityDataRelated.NameToDisplay + ", ";
                });
                // Drops the final ", " left by the loop.
                objectiveText.text = objectiveText.text.Substring(0, objectiveText.text.Length - 2);
                break;
            case ObjectiveType.DONT_KILL_SOME_ENEMIES:
                objectiveText.text = lang.getString("Objective_DontKillSomeEnemies");
                objective.Entities.ForEach(entity =>
                {
                    // The menu lists the prefab names of the enemies, while setObjectiveInGame
                    // lists their DisplayName.
                    objectiveText.text += entity.PrefabName + ", ";
                });
                objectiveText.text = objectiveText.text.Substring(0, objectiveText.text.Length - 2);
                break;
            case ObjectiveType.DONT_USE_SOME_ZOMBIES:
                objectiveText.text = lang.getString("Objective_DontUseSomeZombies");
                objective.Entities.ForEach(entity =>
                {
                    objectiveText.text += entity.EntityDataRelated.NameToDisplay + ", ";
                });
                objectiveText.text = objectiveText.text.Substring(0, objectiveText.text.Length - 2);
                break;

            // Other types leave the text as it was.
            default:
                break;
        }

        this.setPass(passed);


    }

    /// <summary>
    /// Sets up the same star, font size and text as setObjectiveInMenu, but takes the level from
    /// LevelLoading and the passed state from the objective.
    /// </summary>
    public void setObjectiveInGame(Objective objective)
    {
        this.objective = objective;
        if (objective.Optional)
        {
            bigStar.SetActive(false);
            toggle = smallStar.GetComponent<Toggle>();
            objectiveText.fontSize = optionalObjectiveFontSize;
        }
        else
        {
            smallStar.SetActive(false);
            toggle = bigStar.GetComponent<Toggle>();
            objectiveText.fontSize = mainObjectiveFontSize;
        }

        Lang lang = LanguageManager.Instance.GetLang();

        switch (objective.Type)
        {
            case ObjectiveType.KILL_ALL:
                objectiveText.text = lang.getString("Objective_KillAll");
                break;
            case ObjectiveType.KILL_TARGETS:
                objectiveText.text = lang.getString(objective.DisplayNameKey);
                break;
            case ObjectiveType.ZOMBIE_DEPLOYED:
                objectiveText.text = lang.getString("Objective_WinUsingLimitedUnits").Replace("@1", objective.Param1.ToString());
                break;
            case ObjectiveType.KILL_MORE_THAN:
                objectiveText.text = lang.getString("Objective_KillMoreThan").Replace("@1", objective.Param1.ToString());
                break;
            case ObjectiveType.DESTROY_ORDER:
                // Uses the layout of the level currently selected in LevelLoading.
                objectiveText.text = lang.getString("Objective_DestroyInOrder") + objective.getOrderedTargetsAsTextFromLevelLayout(LevelLoading.Instance.LevelSelected.LevelLayout);
                break;
            case ObjectiveType.DESTROY_BEFORE_TIME:
                Dictionary<string,int> dic = new Dictionary<string, int>();
                // Resolves the targets without a layout argument, unlike the menu version.
                string resolve = objective.getTargetsAsText(out dic);
                objectiveText.text = lang.getString("Objective_DestroyBeforeTime").Replace("@2",objective.Param1.ToString()).Replace("@1",resolve);
                break;
            case ObjectiveType.ZOMBIE_COMBINATION:
                objectiveText.text = lang.getString("Objective_ZombieCombination");
                objective.Entities.ForEach(entity =>
                {
                    objectiveText.text += entity.EntityDataRelated.NameToDisplay + ", ";
                });
                objectiveText.text = objectiveText.text.Substring(0,objectiveText.text.Length-2);
                break;
            case ObjectiveType.DONT_KILL_SOME_ENEMIES:
                objectiveText.text = lang.getString("Objective_DontKillSomeEnemies");
                objective.Entities.ForEach(entity =>
                {
                    objectiveText.text += entity.DisplayName + ", ";
                });
                objectiveText.text = objectiveText.text.Substring(0, objectiveText.text.Length - 2);
                break;
            case ObjectiveType.DONT_USE_SOME_ZOMBIES:
                objectiveText.text = lang.getString("Objective_DontUseSomeZombies");
                objective.Entities.ForEach(entity =>
                {
                    objectiveText.text += entity.EntityDataRelated.NameToDisplay + ", ";
                });
                objectiveText.text = objectiveText.text.Substring(0,objectiveText.text.Length-2);
                break;

            default:
                break;
        }
	    
        // Reflects the objective's current Passed state.
        this.setPass(objective.Passed);


    }

    /// <summary>
    /// Sets up only the star and leaves the text and font size untouched.
    /// </summary>
    public void setObjectiveInStars(Objective objective, bool passed)
    {
        this.objective = objective;
        if (objective.Optional)
        {
            bigStar.SetActive(false);
            toggle = smallStar.GetComponent<Toggle>();
        }
        else
        {
            smallStar.SetActive(false);
            toggle = bigStar.GetComponent<Toggle>();
        }
        this.setPass(passed);
    }
}
