/*
 * Covers the level-selector map: which levels open, requirement tooltips, claiming a passed
 * level's rewards, and the developer panel that unlocks or locks a unit and jumps to a level.
 * Progress is set or saved first. Restart, Persister.LoadGameData and a fresh LoadScene then show
 * what persisted.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static NotSoDead.Tests.World;

namespace NotSoDead.Tests
{
    public class ConquestTests
    {
        static Resource Glug { get { return Resources.Load<Resource>("GameResources/Glug"); } }
        static GameObject Active(string name) { return EngineDriver.FindActive(name); }
        /// <summary>
        /// Counts engine objects with exactly this name; the map tests use it for the path dots.
        /// </summary>
        static int Count(string name) { return EngineDriver.Objects.Count(o => o.name == name); }

        [Fact]
        public void TheMapOpensOnlyUnlockedLevelsAndShowsRequirementsOnHover()
        {
            Fresh("LevelSelector");
            Do("wait 0.5");
            // A fresh save shows 2 available path dots and 26 unavailable ones.
            Assert.Equal(2, Count("PathDotAvailable(Clone)"));
            Assert.Equal(26, Count("PathDotUnavailable(Clone)"));
            Do("hover Level 2Btn");
            // Hovering the locked level 2 lists a unit requirement of level 2, while the open
            // level 1 shows no requirements panel.
            Assert.Equal("2", Active("Requirements/Container/UnitRequirement(Clone)/Level/Number").GetComponent<Text>().text);
            Do("hover Level 1Btn");
            Assert.Null(Active("Requirements"));

            // Clicking a locked level keeps the map open; only level 1 loads the Game scene.
            Do("click Level 2Btn", "wait 0.5");
            Assert.Equal("LevelSelector", EngineDriver.ActiveScene);
            Do("click Level 1Btn", "wait 0.5");
            Assert.Equal("Game", EngineDriver.ActiveScene);
            Assert.Equal("Level01", PlayerPrefs.GetString("LevelSelected", ""));
            Assert.Empty(EngineDriver.Errors);
        }

        [Fact]
        public void APassedLevelsMapRewardIsClaimedOnceAndSaved()
        {
            Fresh(null);
            // Marks Level01 as passed with one objective before the map loads, so its reward
            // buttons are offered.
            ConquestProgress.Instance.GetLevelProgress("Level01").ObjectivesDone = 1;
            EngineDriver.LoadScene("LevelSelector");
            // The second reward button grants 100 Glug, and the passed level shows its first star.
            Do("wait 0.5", "click Reward(Clone)/Button#2");
            Assert.Equal(100, ResourcesInventory.getResourcesInventory().getResourceAmount(Glug));
            Assert.NotNull(Active("LevelPassed(Clone)/Level 1Btn/StarsList/Star1"));

            GameObject reward = Active("Reward(Clone)#1");
            Do("click Reward(Clone)/Button#1");
            // The first reward shows prizes of 50 and 2. Its button is then hidden and the
            // Disabled marker shown, so it cannot be claimed twice.
            Assert.Equal(new[] { "50", "2" }, Active("RewardBox/Prizes").GetComponentsInChildren<Text>().Select(t => t.text));
            Assert.Equal((false, true), (reward.transform.Find("Button").gameObject.activeSelf, reward.transform.Find("Disabled").gameObject.activeSelf));

            Restart(null);
            Persister.LoadGameData();
            Assert.True(ConquestProgress.Instance.GetLevelProgress("Level01").FirstRewardClaimed);
            // After the reload the claim flag is saved, Glug is 100 + 50 = 150, and Runners are
            // the starting 2 plus 2 = 4.
            Assert.Equal(150, ResourcesInventory.getResourcesInventory().getResourceAmount(Glug));
            Assert.Equal(4, UnitsInventory.getUnitsInventory().getUnitDetailFor(Unit("Runner")).Quantity);
        }

        [Fact]
        public void TheDeveloperPanelUnlocksAndLocksAUnitAndStartsTheChosenLevel()
        {
            Fresh("LevelSelector");
            // Entry 0 of the improvements dropdown is the Brute level-1 improvement, as the label
            // shows after the reload.
            Do("wait 0.5", "set ImprovementsDropdown 1", "set ImprovementsDropdown 0", "click UnlockBtn");
            Restart(null);
            Persister.LoadGameData();
            Assert.False(UnitLocks.getUnitLocks().isLocked(Unit("Brute")));
            EngineDriver.LoadScene("LevelSelector");
            Do("wait 0.5");
            Assert.Equal("Brute1 (Unlocked)", Active("ImprovementsDropdown/Label").GetComponent<Text>().text);

            Do("click LockBtn");
            Restart(null);
            Persister.LoadGameData();
            Assert.True(UnitLocks.getUnitLocks().isLocked(Unit("Brute")));
            // Locking the unit also undoes its level-1 improvement.
            Assert.False(School.Instance.getUnitImprovementByEntityAndLevel(Unit("Brute"), 1).isDone());

            EngineDriver.LoadScene("LevelSelector");
            // Entry 1 of the level dropdown starts Level02.
            Do("wait 0.5", "set LvlDropdown 1", "click GoToLvlBtn", "wait 0.5");
            Assert.Equal(("Game", "Level02"), (EngineDriver.ActiveScene, PlayerPrefs.GetString("LevelSelected", "")));
        }
    }
}
