/*
 * Drives the school and workshop by clicks, checks the resources paid, and uses Restart on the
 * same data folder to see whether progress and costs were saved. To wait for completion, the test
 * thread sleeps for an improvement's remaining time. It then lets the game run briefly so the
 * menus refresh.
 */
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static NotSoDead.Tests.World;

namespace NotSoDead.Tests
{
    /// <summary>School and workshop of the main menu. Their timers use the real clock: these tests sleep.</summary>
    public class SchoolTests
    {
        static bool Interactable(string name) { return EngineDriver.FindActive(name).GetComponent<Button>().interactable; }
        /// <summary>
        /// Adds a fifth of a second to the time left, so the timer has surely passed when the
        /// thread wakes.
        /// </summary>
        static void SleepFor(Improvement improvement) { Thread.Sleep(TimeSpan.FromSeconds(improvement.TimeLeft + 0.2)); }

        [Fact]
        public void StudyingZombieLevel2RunsThroughARestartAndLevelsUp()
        {
            Fresh("MainMenu");
            Do("click SchoolBtn");
            Assert.Equal(Say("School_Status_Locked"), Text("Brute/Status/StatusTxt"));
            Do("click Brute/InfoBtn");
            Assert.Equal(("Brute", "1"), (Text("UnitInfo/nameTxt"), Text("UnitInfo/levelTxt")));
            Assert.False(Interactable("ImproveBtn"));
            Do("click UnitInfo/CloseBtn", "click Zombie/Neutral", "click StudyBtn");
            // A fresh start holds 100 Glug: the purchase test leaves 10 after taking away 90. This
            // study needs 20, as that test's popup shows, so 80 remain.
            Assert.Equal((80, 18), (Amount("Glug"), Amount("Bones")));
            Assert.Equal(Say("School_Status_Learning"), Text("Zombie/Status/StatusTxt"));
            Assert.NotNull(EngineDriver.FindActive("Zombie/CancelBtn"));

            // A restart keeps the data folder, so the study still in progress must have been read
            // back from its saved file.
            Restart("MainMenu");
            Do("click SchoolBtn");
            Assert.Equal(Say("School_Status_Learning"), Text("Zombie/Status/StatusTxt"));
            SleepFor(School.Instance.getUnitImprovementByEntityAndLevel(Unit("Zombie"), 2));
            Do("wait 1");
            Assert.Equal(("Lv: 2", Say("School_Status_Idle")), (Text("Zombie/Level"), Text("Zombie/Status/StatusTxt")));

            Restart("MainMenu");
            Do("click SchoolBtn");
            Assert.Equal("Lv: 2", Text("Zombie/Level"));
            // Completing the study neither refunds nor charges Glug again; it is still 80 after
            // another restart.
            Assert.Equal(80, Amount("Glug"));
        }

        [Fact]
        public void CancellingAStudyStopsItAndAStartAgainFindsItStopped()
        {
            Fresh("MainMenu");
            Do("click SchoolBtn", "click Runner/Neutral", "click StudyBtn", "click Runner/CancelBtn");
            Assert.Equal(Say("School_Status_Idle"), Text("Runner/Status/StatusTxt"));
            Assert.Null(EngineDriver.FindActive("Runner/CancelBtn"));

            Restart("MainMenu");
            UnitImprovement study = School.Instance.getUnitImprovementByEntityAndLevel(Unit("Runner"), 2);
            Assert.False(study.isInProgress());
            Assert.Equal(0f, study.Progress);
        }

        [Fact]
        public void TooFewResourcesRefuseAStudyAndAPurchase()
        {
            Fresh("MainMenu");
            // 100 - 90 leaves 10 Glug, below the 20 this study requires.
            ResourcesInventory.getResourcesInventory().addResource(Resources.Load<Resource>("GameResources/Glug"), -90);
            Do("click SchoolBtn", "click Zombie/Neutral");
            Assert.Equal(("20", "10"), (Text("SchoolPopup/Resources/Glug/Required"), Text("SchoolPopup/Resources/Glug/Balance")));
            Assert.False(Interactable("StudyBtn"));
            // Clicks on the disabled buttons must change nothing: the checks below expect no
            // payment and no improvement started.
            Do("click StudyBtn", "click SchoolMenu/BackBtn", "click WorkshopBtn", "click Autoloot/UpdateBtn");
            Assert.False(Interactable("BuyBtn"));
            Do("click BuyBtn");
            Assert.Equal(10, Amount("Glug"));
            Assert.Empty(School.Instance.getUnitImprovementsInProgress());
            Assert.Empty(School.Instance.getGeneralImprovementsInProgress());
        }

        [Fact]
        public void BoughtWorkshopImprovementsCompleteAndTheirLimitsApply()
        {
            Fresh("MainMenu");
            ResourcesInventory.getResourcesInventory().addResource(Resources.Load<Resource>("GameResources/Glug"), 100);
            GameProgress progress = GameProgress.getGameProgress();
            // Base values before any upgrade: two breeding slots, four deploy slots, limits of 20
            // and 8, a drop percentage of 20 and no autoloot.
            Assert.Equal((2, 4, 20, 8, 20, false), (progress.calcBreedingSlotAmount(), progress.calcDeploySlotAmount(), progress.calcUnitLimit(),
                progress.calcUnitInGameLimit(), progress.calcDropPercentage(), progress.hasAutoLoot()));
            Do("click WorkshopBtn");
            foreach (string type in new[] { "SlotAmountBreeding", "SlotAmountDeploy", "UnitLimitLevel", "UnitInGameLimitLevel", "ResourcesDropLevel", "Autoloot" })
                Do("click " + type + "/UpdateBtn", "click BuyBtn");
            // 200 Glug at the start (100 plus the 100 added) less 180 for the six purchases leaves
            // 20.
            Assert.Equal((20, 4), (Amount("Glug"), Amount("Brains")));
            Assert.False(Interactable("SlotAmountBreeding/UpdateBtn"));
            Do("wait 1", "click BackBtn", "wait 1", "click BreedingBtn", "wait 1");
            // The same slot component is checked again after the menu is reopened, so the slot
            // object must outlive the menu switch.
            SlotBuildingUnit2 third = EngineDriver.FindActive("Slot3").GetComponent<SlotBuildingUnit2>();
            Assert.True(third.Locked);

            // Only Autoloot's timer is slept for; the test relies on the five purchases made
            // before it finishing within that time plus the ten game seconds after.
            SleepFor(School.Instance.getGeneralImprovementByTypeAndLevel(GeneralImprovementType.Autoloot, 1));
            Do("wait 10");
            Assert.Equal((3, 6, 30, 12, 40, true), (progress.calcBreedingSlotAmount(), progress.calcDeploySlotAmount(), progress.calcUnitLimit(),
                progress.calcUnitInGameLimit(), progress.calcDropPercentage(), progress.hasAutoLoot()));
            Do("click BackBtn", "wait 1", "click BreedingBtn", "wait 1");
            Assert.False(third.Locked);
            Do("click BackBtn", "wait 1", "click WorkshopBtn", "wait 1");
            // With three breeding slots, the description has 3 put in place of its @1 marker.
            Assert.Equal(("+1", Say("Slot_Breed_description").Replace("@1", "3")), (Text("SlotAmountBreeding/ExtraValue"), Text("SlotAmountBreeding/Description")));
            Assert.False(Interactable("SlotAmountBreeding/UpdateBtn"));
        }
    }
}
