/*
 * Exercises the main menu's breeding popup and Glug collector. Scripted clicks pick a unit, set an
 * amount and breed it. The tests then read labels, the resource and unit inventories, and slot
 * components. Breeding and Glug gathering follow real time, so Thread.Sleep does the waiting, and
 * Restart shows what was saved.
 */
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static NotSoDead.Tests.World;

namespace NotSoDead.Tests
{
    public class BreedingTests
    {
        /// <summary>
        /// Reads the inventory quantity for the unit data loaded from Units/ plus the name. It is
        /// used to check owned counts before and after a restart.
        /// </summary>
        static int Owned(string unit) { return UnitsInventory.getUnitsInventory().getUnitDetailFor(Resources.Load<EntityData>("Units/" + unit)).Quantity; }
        [Fact]
        public void TwoZombiesBredAreInProgressAndJoinTheInventoryAfterARestart()
        {
            Fresh("MainMenu");
            Do("wait 1", "click BreedingBtn", "wait 1", "click Zombie/BuildBtn", "click MinusBtn", "click MinusBtn");
            // Two MinusBtn clicks set the amount to 02, and the cost reads 20 of 100 available,
            // which is 10 Glug per Zombie; breeding then leaves 100 - 20 = 80.
            Assert.Equal(("02", "20/100"), (Text("BreedingPopup/BuildAmount"), Text("Resources/Glug/ToSpend")));
            Do("click BreedBtn");
            Assert.Equal(("2", 80, "80"), (Text("Slot1/Amount/Building"), Amount("Glug"), Text("ResourcesBar/ResourceInMM(Clone)/Amount#1")));
            Assert.Equal("00:04", Text("Slot1/TimeLeft"));

            // Breeding runs on wall-clock time: the 4.1 s sleep outlasts the 00:04 timer, and the
            // finished batch is only looked at after the restart.
            Thread.Sleep(4100);
            Restart("MainMenu");
            Do("wait 1", "click BreedingBtn", "wait 1");
            // 08 is the starting six Zombies plus the two bred, and the slot timer falls back to
            // the empty --:--:-- placeholder.
            Assert.Equal(("08", "--:--:--", 8), (Text("Zombie/Amount/Built"), Text("Slot1/TimeLeft"), Owned("Zombie")));
            Assert.Empty(UnitsInventory.getUnitsInventory().UnitsBeingCreated);
            Assert.Empty(EngineDriver.Errors);
        }

        [Fact]
        public void ABatchDoneBeforeANewStartLeavesTheFirstSlotToTheBatchStillBreeding()
        {
            Fresh("MainMenu");
            Do("wait 1", "click BreedingBtn", "wait 1", "click Zombie/BuildBtn", "click MinusBtn", "click MinusBtn", "click MinusBtn", "click BreedBtn",
               "click Runner/BuildBtn", "click BreedBtn");
            // Only the one-Zombie batch can finish within 2.1 s of real time. After the restart,
            // the Runner batch that is still breeding has moved up into Slot1 showing 6, and Slot2
            // is empty.
            Thread.Sleep(2100);
            Restart("MainMenu");
            Do("click BreedingBtn");
            Assert.Equal("6", Text("Slot1/Amount/Building"));
            Assert.True(EngineDriver.FindActive("Slot2").GetComponent<SlotBuildingUnit2>().IsEmpty());
        }

        [Fact]
        public void GlugCollectedTwiceIsAddedSavedAndShownOnTheBar()
        {
            Fresh("MainMenu");
            Do("wait 1", "click CollectBtn");
            Assert.Equal(("+100 glug", "200"), (Text("GlugBar/Message"), Text("ResourcesBar/ResourceInMM(Clone)/Amount#1")));
            Thread.Sleep(2100);
            Do("wait 3", "click CollectBtn");
            // The second collect gathers whatever built up during the sleep and wait, two or three
            // units. The test therefore reads the real gain from the inventory and checks the
            // message and the bar against it.
            int collected = Amount("Glug") - 200;
            Assert.InRange(collected, 2, 3);
            Assert.Equal(("+" + collected + " glug", Amount("Glug").ToString()), (Text("GlugBar/Message"), Text("ResourcesBar/ResourceInMM(Clone)/Amount#1")));
            Restart("MainMenu");
            Assert.Equal(200 + collected, Amount("Glug"));
            // After the restart the creator holds at most one uncollected unit, because collecting
            // emptied it.
            Assert.InRange(ResourcesInventory.getResourcesInventory().GlugCreator.Amount, 0, 1);
        }

        [Fact]
        public void TheAmountStaysWithinTheBreedingLimitTheUnitLimitTheSlotsAndTheResources()
        {
            Fresh("MainMenu");
            UnitLocks.getUnitLocks().unlock(Resources.Load<EntityData>("Units/Brute"));
            Do("wait 1", "click BreedingBtn", "wait 1", "click Zombie/BuildBtn", "click PlusBtn");
            // With 100 Glug at 10 each, the Zombie amount is capped at 10, and the same cap shows
            // in the popup and on the Zombie row.
            Assert.Equal(("04", "10", "10"), (Text("BreedingPopup/BuildAmount"), Text("BreedingPopup/Amount/Max"), Text("Zombie/Amount/Max")));
            Do("click BreedBtn", "click Runner/BuildBtn", "click BreedBtn", "click Zombie/BuildBtn");
            // The two batches have spent all 100 Glug, so the popup falls back to 01 and shows the
            // 10 cost against 0 available.
            Assert.Equal(("01", "10/0"), (Text("BreedingPopup/BuildAmount"), Text("Resources/Glug/ToSpend")));
            Do("click BreedBtn", "click CloseBtn", "click Brute/BuildBtn");
            // With the open slots taken and Slot3 locked, picking a third unit type shows the
            // no-slots message.
            Assert.Equal(Say("Build_NoSlotsAvailable"), Text("Message"));
            Assert.Equal((0, 8), (Amount("Glug"), UnitHelper.getUnitsAmount(false, true)));

            // After 60 more Glug and another Runner batch, units owned plus those in progress
            // reach 20. The next Runner pick is refused with the can't-create message, not the
            // no-slots one.
            ResourcesInventory.getResourcesInventory().addResource(Resources.Load<Resource>("GameResources/Glug"), 60);
            Do("wait 3", "click Runner/BuildBtn", "click BreedBtn", "click Runner/BuildBtn");
            Assert.Equal(20, UnitHelper.getUnitsAmount(true, true));
            Assert.Equal(Say("Build_CantCreateMoreUnits"), Text("Message"));
            Assert.True(EngineDriver.FindActive("Slot3").GetComponent<SlotBuildingUnit2>().Locked);
        }

        [Fact]
        public void ASlotHoldsEveryBatchOfItsUnitAndCancellingItRefundsWhatTheyCost()
        {
            Fresh("MainMenu");
            Do("wait 1", "click BreedingBtn", "wait 1", "click Zombie/BuildBtn", "click MinusBtn", "click MinusBtn", "click BreedBtn",
               "click Zombie/BuildBtn", "click BreedBtn", "click BackBtn", "wait 1", "click BreedingBtn", "wait 1");
            // Both Zombie batches share Slot1 and show 4 in total. Together they cost 40 Glug,
            // leaving 60, and Slot2 stays empty.
            Assert.Equal(("4", 60), (Text("Slot1/Amount/Building"), Amount("Glug")));
            Assert.True(EngineDriver.FindActive("Slot2").GetComponent<SlotBuildingUnit2>().IsEmpty());
            Do("click Slot1/CancelBtn");
            // Cancelling the slot refunds the full 40 Glug and clears the in-progress list, so
            // after the restart the Zombie count is still the starting 6.
            Assert.Equal((100, "100"), (Amount("Glug"), Text("ResourcesBar/ResourceInMM(Clone)/Amount#1")));
            Assert.Empty(UnitsInventory.getUnitsInventory().UnitsBeingCreated);
            Restart("MainMenu");
            Do("wait 1");
            Assert.Equal((100, 6), (Amount("Glug"), Owned("Zombie")));
        }

        [Fact]
        public void ABatchFinishingWhileTheMenuIsOpenEmptiesItsSlotAndRaisesTheCount()
        {
            Fresh("MainMenu");
            Do("wait 1", "click BreedingBtn", "wait 1", "click Zombie/BuildBtn", "click MinusBtn", "click MinusBtn", "click MinusBtn", "click BreedBtn");
            Assert.Equal("1", Text("Slot1/Amount/Building"));
            Thread.Sleep(2100);
            // The sleep and the 11 s wait let the single-Zombie batch finish while the popup is
            // open. The row shows 07 and the slot empties without leaving the menu.
            Do("wait 11");
            Assert.Equal(("07", "--:--:--", 7), (Text("Zombie/Amount/Built"), Text("Slot1/TimeLeft"), Owned("Zombie")));
            Assert.True(EngineDriver.FindActive("Slot1").GetComponent<SlotBuildingUnit2>().IsEmpty());
            Restart("MainMenu");
            Do("wait 1");
            Assert.Equal(7, Owned("Zombie"));
        }
    }
}
