/*
 * Exercises the save files by changing state through the game's own calls, restarting on the same
 * data folder and comparing what is loaded back. A second test loads with no files at all. A third
 * checks that the units inventory backup restores batches in memory.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using static NotSoDead.Tests.World;

namespace NotSoDead.Tests
{
    public class SaveTests
    {
        static Resource Res(string name) { return Resources.Load<Resource>("GameResources/" + name); }

        [Fact]
        public void EverythingSavedIsReadBackByANewStart()
        {
            Fresh();
            ResourcesInventory.getResourcesInventory().addResource(Res("Brains"), 7);
            UnitsInventory.getUnitsInventory().addUnitsInmediately(new UnitDetail(Unit("Runner"), 3));
            // Starts a breeding batch of 4 instead of adding units, so after loading, Zombie stays
            // at its default of 6 and the 4 appear only as the single batch in progress.
            UnitsInventory.getUnitsInventory().buildUnit(Unit("Zombie"), 4);
            UnitImprovement study = School.Instance.getUnitImprovementByEntityAndLevel(Unit("Zombie"), 2);
            GameProgress.getGameProgress().startImprovement(study);
            LevelProgress progress = ConquestProgress.Instance.GetLevelProgress("Level01");
            progress.ObjectivesDone = 2;
            progress.BestTime = 61.5f;
            ConquestProgress.Instance.GetLevelProgress("Level02").Locked = false;
            // Level progress is edited field by field, so it is saved explicitly; the other calls
            // are expected to have written their files already, since the loop below reads all
            // five.
            Persister.SaveConquestProgress();
            UnitLocks.getUnitLocks().unlock(Unit("Brute"));
            // Kept so the test can check that loading restores the batch's start time instead of
            // restarting its timer.
            DateTime started = UnitsInventory.getUnitsInventory().UnitsBeingCreated[0].CreationTime;

            foreach (string file in new[] { "unitsInventory.xml", "schoolData.xml", "resourcesInventory.xml", "conquestProgress.xml", "unitsLocks.xml" })
                Assert.DoesNotContain(";", File.ReadAllText(Path.Combine(DataPath, file)));

            Restart();
            Persister.LoadGameData();
            // The expected 17 is a fresh start's Brains plus the 7 added, so the test assumes 10
            // at the start; Runner goes the same way, 2 + 3 = 5.
            Assert.Equal(17, ResourcesInventory.getResourcesInventory().getResourceAmount(Res("Brains")));
            UnitsInventory units = UnitsInventory.getUnitsInventory();
            Assert.Equal(5, units.getUnitDetailFor(Unit("Runner")).Quantity);
            Assert.Equal(6, units.getUnitDetailFor(Unit("Zombie")).Quantity);
            UnitCreation batch = Assert.Single(units.UnitsBeingCreated);
            Assert.Equal((Unit("Zombie"), 4, started), (batch.EntityDataRelated, batch.Amount, batch.CreationTime));
            Assert.True(School.Instance.getUnitImprovementByEntityAndLevel(Unit("Zombie"), 2).isInProgress());
            Assert.True(ConquestProgress.Instance.GetLevelProgress("Level01").Passed);
            Assert.Equal(61.5f, ConquestProgress.Instance.GetLevelProgress("Level01").BestTime);
            Assert.False(ConquestProgress.Instance.GetLevelProgress("Level02").Locked);
            Assert.False(UnitLocks.getUnitLocks().isLocked(Unit("Brute")));
            // Unlocking the Brute is expected to show in the school as well, with its lowest
            // improvement complete.
            Assert.Equal(1f, School.Instance.getMinimunUnitImprovementByEntity(Unit("Brute")).Progress);
        }
    
        [Fact]
        public void WithoutSavedFilesTheDataKeepsItsDefaults()
        {
            Fresh();
            Persister.LoadGameData();
            Assert.Equal(6, UnitsInventory.getUnitsInventory().getUnitDetailFor(Unit("Zombie")).Quantity);
            Assert.True(UnitLocks.getUnitLocks().isLocked(Unit("Brute")));
            Assert.True(ConquestProgress.Instance.GetLevelProgress("Level02").Locked);
        }

        [Fact]
        public void ABackupKeepsTheBatchesBeingBred()
        {
            Fresh(null);
            UnitsInventory units = UnitsInventory.getUnitsInventory();
            units.buildUnit(Unit("Runner"), 2);
            // The backup is taken while the batch exists; clearing the list and then calling Reset
            // must bring the batch back from that backup.
            units.Backup();
            units.UnitsBeingCreated.Clear();
            units.Reset();
            UnitCreation batch = Assert.Single(units.UnitsBeingCreated);
            Assert.Equal((Unit("Runner"), 2), (batch.EntityDataRelated, batch.Amount));
        }
    }
}
