/*
 * Plays Level01, Level02 and Level03 through World's scripted input and checks deploying, drops,
 * winning, losing, pausing and each level's objectives. Kill uses the game's damage call directly,
 * so humans die without combat, and Random.InitState fixes the drop rolls. Several tests Restart
 * and call Persister.LoadGameData to prove results were saved, and most assert that EngineDriver
 * logged no errors.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static NotSoDead.Tests.World;

namespace NotSoDead.Tests
{
    public class GameTests
    {
        /// <summary>The game's own damage call, until the entity dies (a shield takes the first hits).</summary>
        static void Kill(Entity entity) { while (entity.isAlive()) entity.receiveDamage(100, 100, Element.NEUTRAL, null, null); }

        /// <summary>
        /// Single throws unless the level has exactly one objective of that type.
        /// </summary>
        static Objective Objective(ObjectiveType type) { return Find<GameObjectivesController>().objectives.Single(o => o.Type == type); }

        /// <summary>
        /// int.Parse throws if the slot's amount label is not a whole number.
        /// </summary>
        static int InSlot(string slot) { return int.Parse(EngineDriver.FindActive(slot + "/SlotContainer/AmountHolder/Amount").GetComponent<Text>().text); }

        /// <summary>
        /// Counts ZombieDropFlag objects whose Flag child is shown; killing a carrier hides one.
        /// </summary>
        static int Flags() { return Object.FindObjectsOfType<ZombieDropFlag>().Count(f => f.transform.Find("Flag").gameObject.activeSelf); }

        [Fact]
        public void ALineAHumanOrADragDeploysTheSelectedUnitAndAnEmptiedSlotHandsOnToTheNext()
        {
            Play("Level02", "Zombie", "Zombie", "Zombie", "Zombie", "Runner", "Runner");
            SlotsDeployController deploy = GameManager.Instance.SlotsController;
            // The first deploy slot starts out selected.
            Assert.Equal("SlotDeploy1", deploy.Selected.name);
            Do("click SlotDeploy2", "click SlotDeploy1", "click LineButton5", "mouse Soldier(Clone)#1", "drag SlotDeploy2 LineButton4");
            var zombies = Entity.findAllZombies();
            Assert.Equal(new[] { ("Zombie", 1), ("Runner", 4), ("Zombie", 5) }, zombies.Select(z => (z.PrefabName, z.CurrentLineNro)).OrderBy(z => z.Item2));
            UnitImprovement level = GameProgress.getGameProgress().getUnitImprovementByLevel(Unit("Zombie"), GameProgress.getGameProgress().getUnitLevelNro(Unit("Zombie")));
            // A deployed Zombie takes its MaxHP from the improvement for the Zombie's current
            // level.
            Assert.Equal(level.Life, zombies.First().MaxHP);
            // The slots drop from 4 and 2 to 2 and 1 with three units deployed, and inventory
            // Zombies fall from 6 to 4.
            Assert.Equal((2, 1, 3), (InSlot("SlotDeploy1"), InSlot("SlotDeploy2"), GameManager.Instance.UnitsDeployed));
            Assert.Equal(4, UnitsInventory.getUnitsInventory().getUnitDetailFor(Unit("Zombie")).Quantity);

            Do("click LineButton4", "wait 0.1", "click LineButton3");
            Assert.Equal(("Zombie", 1), (Entity.findAllZombies().Single(z => z.CurrentLineNro == 3).PrefabName, InSlot("SlotDeploy1")));
            Do("click LineButton2", "wait 0.1", "click LineButton3");
            Assert.Equal(Say("Deploy_HaveToSelectUnit"), Text("Message"));
            Assert.Empty(EngineDriver.Errors);
        }

        [Fact]
        public void AKilledHumanDropsItsResourceAndTheZombieItCarried()
        {
            Play("Level02", "Zombie", "Zombie", "Zombie", "Zombie", "Runner", "Runner");
            Assert.Equal(2, Flags());
            ResourcesInventory resources = ResourcesInventory.getResourcesInventory();
            Resource bones = Resources.Load<Resource>("GameResources/Bones");
            int before = resources.getResourceAmount(bones);
            Random.InitState(22); // rolls 0.22 (the shooter's Bones, under 30%), then 0.27: over the 20% drop chance
            Kill(Human(5, 9));
            Random.InitState(62); // rolls 0.12 (Bones), then 0.01: a drop, then 0.10: under the 20% double drop chance
            Kill(Human(1, 9));
            // Killing the Runner carrier at (4,8) hides its flag and leaves 1. After 3 s
            // SlotDeploy2 holds 4 Runners.
            Kill(Human(4, 8));
            Assert.Equal(1, Flags());
            Do("wait 3");
            Assert.Equal(4, InSlot("SlotDeploy2"));
            // Only the second seeded kill drops Bones, and that drop is doubled, hence before + 2,
            // which is also saved.
            Assert.Equal(before + 2, resources.getResourceAmount(bones));
            Assert.Empty(EngineDriver.Errors);
            Restart(null);
            Persister.LoadGameData();
            Assert.Equal(before + 2, Amount("Bones"));
            Assert.Equal(4, UnitsInventory.getUnitsInventory().getUnitDetailFor(Unit("Runner")).Quantity);
        }

        [Fact]
        public void AWonLevelGivesItsRewardBoxSavesItsProgressAndLeadsToTheNextLevel()
        {
            Play("Level02", "Zombie", "Zombie", "Zombie", "Zombie", "Runner", "Runner");
            // Killing the two kill-target humans wins Level02 with one unit used. Finishing adds
            // 50 to the 100 Glug at once.
            Do("click LineButton5", "wait 1");
            Kill(Human(3, 9));
            Assert.False(GameManager.Instance.IsFinished);
            Kill(Human(1, 9));
            Assert.True(GameManager.Instance.IsFinished);
            Assert.Equal(150, Amount("Glug"));
            Do("wait 3");
            // The finished panel appears only after the reward box is taken. Four seconds later
            // the prize shows 50 and all three stars are lit.
            Assert.False(Shown("FinishedPanel"));
            Do("mouse RewardBox(Clone)", "wait 4");
            Assert.Equal("50", EngineDriver.FindActive("Prizes/ResourcePrize(Clone)/AmountContainer/Amount").GetComponent<Text>().text);
            Assert.True(Shown("FinishedPanel/Victory") && Shown("FinishedPanel/NextLevel"));
            Assert.All(new[] { "Star1/SmallStar", "Star2/BigStar", "Star3/BigStar" }, star => Assert.True(EngineDriver.FindActive(star).GetComponent<Toggle>().isOn));

            Do("click NextLevel", "wait 1");
            Assert.Equal("03", LevelLoading.Instance.LevelSelected.LevelNumber);
            Assert.Empty(EngineDriver.Errors);
            Restart(null);
            Persister.LoadGameData();
            LevelProgress progress = ConquestProgress.Instance.GetLevelProgress("Level02");
            // MinUnitsUsed 1 matches the single LineButton5 deploy of this run.
            Assert.True(progress.ObjectivesDone == 4 && progress.FirstRewardClaimed && progress.BestTime > 1 && progress.MinUnitsUsed == 1);
            Assert.False(ConquestProgress.Instance.GetLevelProgress("Level03").Locked);
        }

        [Fact]
        public void AReplayKeepsTheBestTimeAndTheStarsOfTheBestRun()
        {
            Play("Level02", "Zombie", "Zombie", "Zombie", "Zombie", "Runner", "Runner");
            Do("click LineButton5", "wait 1");
            Kill(Human(3, 9));
            Kill(Human(1, 9));
            LevelProgress progress = ConquestProgress.Instance.GetLevelProgress("Level02");
            // The replay waits 5 s more and kills an extra human, so it is slower, and the saved
            // best time stays at the first run's.
            float best = progress.BestTime;
            Do("wait 3", "mouse RewardBox(Clone)", "wait 4", "click Retry", "wait 1", "click Go", "click HideObjectives", "click LineButton5", "wait 5");
            Kill(Human(2, 8));
            Kill(Human(3, 9));
            Kill(Human(1, 9));
            Assert.True(GameManager.Instance.IsFinished);
            Assert.Empty(EngineDriver.Errors);
            Restart(null);
            Persister.LoadGameData();
            progress = ConquestProgress.Instance.GetLevelProgress("Level02");
            Assert.Equal((best, 4), (progress.BestTime, progress.ObjectivesDone));
        }

        [Fact]
        public void NoUnitsLeftIsADefeatAndRetryBringsBackTheSameUnits()
        {
            Play("Level02", "Zombie", "Zombie", "Zombie", "Zombie", "Runner", "Runner");
            // Six line clicks deploy all four Zombies and both Runners. Killing them all leaves no
            // units, which is a defeat.
            Do("click LineButton5", "click LineButton5", "click LineButton5", "click LineButton5", "click LineButton5", "click LineButton5");
            Entity.findAllZombies().ForEach(Kill);
            Do("wait 2");
            Assert.True(Shown("FinishedPanel/Defeat") && !Shown("FinishedPanel/Victory") && !Shown("FinishedPanel/NextLevel"));
            Do("click Retry", "wait 1");
            // Retry refills the squad slots with the same 4 Zombies and 2 Runners.
            Assert.Equal((4, 2), (InSlot("Slot1"), InSlot("Slot2")));
            // Escape during play opens the settings panel, whose Exit returns to the level
            // selector.
            Do("click Go", "click LineButton5", "key Escape", "click SettingsScreen/Exit", "wait 1");
            Assert.Equal("LevelSelector", EngineDriver.ActiveScene);
            Assert.Empty(EngineDriver.Errors);
        }

        [Fact]
        public void EscapePausesUnderTheSettingsPanelAndResumesTheToggleTriplesTheSpeed()
        {
            Play("Level02", "Zombie", "Zombie", "Zombie", "Zombie", "Runner", "Runner");
            // The pause sets timeScale to 0, so the Zombie has not moved after a second of
            // waiting.
            Do("click LineButton2", "key Escape");
            Entity zombie = Entity.findAllZombies().Single();
            Vector3 at = zombie.transform.position;
            Do("wait 1");
            Assert.Equal((0f, at), (Time.timeScale, zombie.transform.position));
            Assert.True(Shown("SettingsScreen") && Shown("ScreenMask") && Shown("GameMask"));
            Assert.Equal(LanguageManager.Instance.GetLang().getString("SettingsPanel_Music"), EngineDriver.FindActive("SettingsScreen/MusicText").GetComponent<Text>().text);
            Do("key Escape");
            Assert.True(Time.timeScale == 1 && !Shown("SettingsScreen") && !Shown("ScreenMask") && !Shown("GameMask"));

            // A positive hit slows time to 0.5, but at triple speed it leaves the scale at 3.
            // Toggling back and using a boss power returns the scale to 1, and the spent power
            // shows its empty sprite.
            GameManager.Instance.SleepOnPositiveHit(Human(1, 9));
            Assert.Equal(0.5f, Time.timeScale);
            Do("wait 0.1", "click SpeedToggle");
            Assert.Equal(3f, Time.timeScale);
            GameManager.Instance.SleepOnPositiveHit(Human(1, 9));
            Assert.Equal(3f, Time.timeScale);
            Do("click SpeedToggle", "click BossPower1");
            Assert.Equal(1f, Time.timeScale);
            BossPowerButton power = Find<BossPowerButton>();
            Assert.Equal(power.emptySprite, power.powerImage.sprite);
            Assert.Empty(EngineDriver.Errors);
        }

        [Fact]
        public void Level01_KillAllWinsOnlyWithTheLastHuman()
        {
            Play("Level01", "Zombie", "Zombie", "Zombie", "Zombie", "Zombie");
            // Level01 is won only when all three humans are dead: after two kills it is still
            // running.
            Do("click SlotDeploy1", "click LineButton1");
            Entity[] humans = Entity.findAllHumans().ToArray();
            Kill(humans[0]);
            Kill(humans[1]);
            Assert.False(GameManager.Instance.IsFinished);
            Kill(humans[2]);
            Do("wait 2");
            Assert.True(Shown("FinishedPanel/Victory"));
            Assert.Empty(EngineDriver.Errors);
        }

        [Fact]
        public void Level02_TheTimerAndAForbiddenZombieLoseTheLevelKillingAMarkedHumanOnlyLosesItsStar()
        {
            Play("Level02", "Zombie", "Zombie", "Zombie", "Zombie", "Runner", "Runner");
            // Deploying only Zombies keeps the forbidden-zombie objective passed, while killing
            // the marked human at (2,8) fails only its own objective. The level is still running
            // after the 29 s wait and ends 1.5 s later, when the timed objective ends with 0
            // progress.
            Do("click LineButton5");
            Assert.True(Objective(ObjectiveType.DONT_USE_SOME_ZOMBIES).Passed);
            Kill(Human(2, 8));
            Assert.False(Objective(ObjectiveType.DONT_KILL_SOME_ENEMIES).Passed);
            Do("wait 0.1", "click SpeedToggle", "wait 29");
            Assert.False(GameManager.Instance.IsFinished);
            Do("wait 1.5");
            Assert.True(GameManager.Instance.IsFinished && Objective(ObjectiveType.DESTROY_BEFORE_TIME).Progress == 0);

            Restart(null);
            // A Brute, unlocked and owned just for this run, is the forbidden zombie. Deploying it
            // from the first slot fails that objective and ends the level at once.
            UnitLocks.getUnitLocks().unlock(Unit("Brute"));
            UnitsInventory.getUnitsInventory().addUnitsInmediately(new UnitDetail(Unit("Brute"), 1));
            EngineDriver.LoadScene("Game");
            Do("wait 1", "click UnitBrute", "click UnitZombie", "click UnitZombie", "click UnitZombie", "click Go", "click LineButton5");
            Assert.False(Objective(ObjectiveType.DONT_USE_SOME_ZOMBIES).Passed);
            Assert.True(GameManager.Instance.IsFinished);
            Assert.Empty(EngineDriver.Errors);
        }

        [Fact]
        public void Level03_TheKillOrderTheKillCountAndTheDeployLimitDecide()
        {
            Play("Level03");
            // Level03's starting squad already passes the zombie-combination objective, and the
            // order objective has recorded no kills yet.
            Assert.True(Objective(ObjectiveType.ZOMBIE_COMBINATION).Passed);
            Assert.Empty(Objective(ObjectiveType.DESTROY_ORDER).Entities);
            Do("click LineButton1");
            // Killing (3,9) first breaks the kill order and ends the level.
            Kill(Human(3, 9));
            Assert.False(Objective(ObjectiveType.DESTROY_ORDER).Passed);
            Assert.True(GameManager.Instance.IsFinished);

            Play("Level03");
            Do("click LineButton1");
            // Killing (2,8) and (4,8) first keeps the order and kill-count objectives open. The
            // kill at (3,9) then passes both and finishes the level.
            Kill(Human(2, 8));
            Kill(Human(4, 8));
            Assert.False(Objective(ObjectiveType.DESTROY_ORDER).Passed || Objective(ObjectiveType.KILL_MORE_THAN).Passed || GameManager.Instance.IsFinished);
            Kill(Human(3, 9));
            Assert.True(Objective(ObjectiveType.DESTROY_ORDER).Passed && Objective(ObjectiveType.KILL_MORE_THAN).Passed && GameManager.Instance.IsFinished);

            Play("Level03");
            Do(Enumerable.Repeat("click LineButton1", 7).ToArray());
            Assert.False(GameManager.Instance.IsFinished);
            Do("click LineButton1");
            Assert.False(Objective(ObjectiveType.ZOMBIE_DEPLOYED).Passed);
            Assert.True(GameManager.Instance.IsFinished);
            Assert.Empty(EngineDriver.Errors);
        }
    }
}
