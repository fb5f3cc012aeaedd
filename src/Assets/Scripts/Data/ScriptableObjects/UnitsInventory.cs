/*
 * Keeps the player's owned units and the unit batches still being built in one ScriptableObject
 * asset, loaded once from Resources and shared through getUnitsInventory. Public changes notify
 * UnitSuscriptor and save through Persister, while the private addUnits leaves saving to its
 * callers. checkUnitCreated is a coroutine that moves finished batches into the owned units; when
 * it has no entity filter, it schedules itself again through CoroutineSingleton. ToString and
 * ParseAndSet turn both lists into text and back, and Backup and Reset keep one in-memory
 * snapshot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitsInventory : ScriptableObject {

    private static UnitsInventory unitsInventory = null;

    [SerializeField]
    private List<UnitDetail> unitDetails;

    [SerializeField]
    private List<UnitCreation> unitsBeingCreated;

    private List<UnitDetail> unitDetailsCopy;
    private List<UnitCreation> unitsBeingCreatedCopy;
    private bool backupDone = false;

    public static UnitsInventory getUnitsInventory() {
        if (unitsInventory == null) {
            unitsInventory = Resources.Load<UnitsInventory>("UnitsInventory");
        }
        return unitsInventory;
    }

    public List<UnitDetail> UnitDetails {
        get {
            return unitDetails;
        }
    }

    public List<UnitCreation> UnitsBeingCreated {
        get {
            return unitsBeingCreated;
        }
    }

    /// <summary>
    /// When the unit isn't owned, this returns a fresh detail with quantity 0 that is not added to
    /// the list, so changing it doesn't change the inventory.
    /// </summary>
    public UnitDetail getUnitDetailFor(EntityData entityData) {
        UnitDetail unitDetail = unitDetails.Find(obj => obj.EntityDataRelated == entityData);
        return (unitDetail != null) ? unitDetail : new UnitDetail(entityData, 0);
    }

    public void buildUnit(EntityData entityData, int amount) {
        UnitCreation unitCreation = new UnitCreation(entityData, DateTime.Now, amount);
        unitsBeingCreated.Add(unitCreation);
        UnitSuscriptor.Instance.postNotification(unitCreation);
        Persister.SaveUnitsInventory();
    }

    public void cancelBuild(EntityData entityData, int buildingNro) {
        UnitCreation unitCreation = unitsBeingCreated.Find(obj => obj.EntityDataRelated == entityData && obj.Amount == buildingNro);
        if (unitCreation == null) {
            // The slot holds every batch of this unit started while the menu was open (SlotBuildingController2.OnUnitCreationStarted adds them up)
            unitsBeingCreated.RemoveAll(obj => obj.EntityDataRelated == entityData);
        }
        // After the RemoveAll above, unitCreation is null and Remove finds nothing; the inventory
        // is saved either way.
        unitsBeingCreated.Remove(unitCreation);
        Persister.SaveUnitsInventory();
    }

    public void removeUnit(EntityData entityData, int amount) {
        UnitDetail unitDetail = unitDetails.Find(obj => obj.EntityDataRelated == entityData);
        if (unitDetail != null) {
            // A quantity at or below zero drops the entry, so removing more than is owned just
            // removes it. A unit that isn't owned changes nothing and is neither notified nor
            // saved.
            unitDetail.Quantity -= amount;
            if (unitDetail.Quantity <= 0) {
                unitDetails.Remove(unitDetail);
            }
            UnitSuscriptor.Instance.postNotificationRemoved(entityData);
            Persister.SaveUnitsInventory();
        }
    }

    public void addUnitsInmediately(UnitDetail unitDetail) {
        addUnits(unitDetail.EntityDataRelated, unitDetail.Quantity);
        Persister.SaveUnitsInventory();
    }

    private void addUnits(EntityData entityData, int amount) {
        UnitDetail unitDetail = unitDetails.Find(obj => obj.EntityDataRelated == entityData);
        if (unitDetail != null) {
            unitDetail.Quantity += amount;
        }
        else {
            unitDetails.Add(new UnitDetail(entityData, amount));
            unitDetails.Sort();
        }
        // Notified on every call, but saving is left to the caller, so checkUnitCreated can save
        // once after several batches.
        UnitSuscriptor.Instance.postNotification(entityData, amount);
    }

    public IEnumerator checkUnitCreated(float delay) {
        return checkUnitCreated(delay, null);
    }

    /// <summary>
    /// Moves the finished creations (only those of entityData, when given) into the units owned.
    /// Without entityData it checks again when the next creation is due.
    /// </summary>
    public IEnumerator checkUnitCreated(float delay, EntityData entityData) {
        yield return new WaitForSeconds(delay);

        //Time until next check start
        float lesserTimeUntilNextCheck = 10f;

        // Finished batches are collected first and removed after the loop, because removing from
        // unitsBeingCreated inside the foreach would break its enumerator.
        List<UnitCreation> doneCreations = new List<UnitCreation>();
        foreach (UnitCreation unitCreation in unitsBeingCreated) {
            if (entityData != null && unitCreation.EntityDataRelated != entityData) {
                continue;
            }
            float timeLeft = unitCreation.calcLeftTime();
            if (timeLeft <= 0f) {
                doneCreations.Add(unitCreation);
            }
            else if (timeLeft < lesserTimeUntilNextCheck) {
                lesserTimeUntilNextCheck = timeLeft;
            }
        }

        if (doneCreations.Count > 0) {
            foreach (UnitCreation unitCreation in doneCreations) {
                unitsBeingCreated.Remove(unitCreation);
                addUnits(unitCreation.EntityDataRelated, unitCreation.Amount);
            }
            Persister.SaveUnitsInventory();
        }

        // Only the unfiltered check schedules the next one, so a check for one unit runs once and
        // starts no second chain.
        if (entityData == null) {
            CoroutineSingleton.Instance.StartCoroutine(checkUnitCreated(lesserTimeUntilNextCheck));
        }
    }

    public override string ToString() {
        string data;
        // Details are joined by ¿, then comes ¡, then batches joined by ¿: two units A and B with
        // one batch C give "A¿B¡C", and an empty inventory gives "¡".
        if (unitDetails.Count > 0) {
            data = unitDetails[0].ToString();
            for (int i = 1; i < unitDetails.Count; i++) {
                data += "¿" + unitDetails[i];
            }
        }
        else {
            data = string.Empty;
        }
        data += "¡";
        for (int i = 0; i < unitsBeingCreated.Count; i++) {
            data += (i > 0 ? "¿" : string.Empty) + unitsBeingCreated[i];
        }
        return data;
    }

    /// <summary>
    /// Being static, it fills the shared instance and replaces both lists. Empty pieces are
    /// skipped, so "" or "¡" give empty lists, and text without ¡ sets only the units. It neither
    /// notifies nor saves.
    /// </summary>
    public static void ParseAndSet(string data) {
        UnitsInventory ui = UnitsInventory.getUnitsInventory();
        string[] splitted = data.Split('¡');
        ui.unitDetails.Clear();
        ui.unitsBeingCreated.Clear();
        foreach (string unit in splitted[0].Split('¿')) {
            if (unit.Length > 0) {
                ui.unitDetails.Add(UnitDetail.Parse(unit));
            }
        }
        if (splitted.Length > 1) {
            foreach (string creation in splitted[1].Split('¿')) {
                if (creation.Length > 0) {
                    ui.unitsBeingCreated.Add(UnitCreation.Parse(creation));
                }
            }
        }
    }

    public void Backup() {
        // Only the first Backup is kept: backupDone is never cleared here, so later calls leave
        // the snapshot as it was.
        if (!backupDone) {
            backupDone = true;
            unitDetailsCopy = ArrayUtils.Clone(unitDetails);
            unitsBeingCreatedCopy = ArrayUtils.Clone(unitsBeingCreated);
        }
    }

    public void Reset() {
        // Without a prior Backup this does nothing; the snapshot is cloned again each time, so
        // Reset can be repeated to return to the same state.
        if (unitDetailsCopy != null) {
            unitDetails = ArrayUtils.Clone(unitDetailsCopy);
            unitsBeingCreated = ArrayUtils.Clone(unitsBeingCreatedCopy);
        }
    }
}
