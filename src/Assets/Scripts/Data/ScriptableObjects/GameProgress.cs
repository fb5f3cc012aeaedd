/*
 * Acts as the single entry point for improvement progress. It loads one GameProgress asset from
 * Resources and forwards nearly every query to School.Instance, adding warnings and level-1
 * fallbacks where a unit has no match. Starting an improvement finishes it at once when its cost
 * has no time, or otherwise marks its cost in progress; both paths notify ImprovementSuscriptor
 * and save school data through Persister. Two coroutines poll in-progress unit and general
 * improvements, announce the ones that reach progress 1, and reschedule themselves after the
 * shortest remaining time, at most 10 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameProgress : ScriptableObject
{
    private static GameProgress gameProgress = null;

    /// <summary>
    /// Caches the asset from Resources path GameProgress on first call. If it is missing, null is
    /// not cached, so each later call tries loading again.
    /// </summary>
    public static GameProgress getGameProgress()
    {
        if (gameProgress == null)
        {
            gameProgress = Resources.Load<GameProgress>("GameProgress");
        }
        return gameProgress;
    }

    /// <summary>
    /// Returns -1 as a sentinel when School has no current improvement for the entity, so callers
    /// must handle a negative level.
    /// </summary>
    public int getUnitLevelNro(EntityData entity)
    {
        UnitImprovement currentLevel = School.Instance.getCurrentUnitImprovementByEntity(entity);
        if (currentLevel != null)
        {
            return currentLevel.Level;
        }
        else
        {
            Debug.LogWarning("Unit " + entity.name + " not loaded in game progress");
            return -1;
        }
    }

    public int getUnitLevelMax(EntityData entity)
    {
        UnitImprovement maxLevel = School.Instance.getMaximunUnitImprovementByEntity(entity);
        if (maxLevel != null)
        {
            return maxLevel.Level;
        }
        else
        {
            Debug.LogWarning("Unit " + entity.name + " not loaded in game progress");
            return -1;
        }
    }

    /// <summary>
    /// Unlike getUnitLevelNro, this falls back to the entity's level 1 improvement instead of
    /// returning a sentinel.
    /// </summary>
    public UnitImprovement getUnitImprovement(EntityData entity)
    {
        UnitImprovement currentLevel = School.Instance.getCurrentUnitImprovementByEntity(entity);
        if (currentLevel == null)
        {
            Debug.LogWarning("Unit " + entity.name + " not loaded in game progress");
            currentLevel = School.Instance.getUnitImprovementByEntityAndLevel(entity, 1);
        }
        return currentLevel;
    }

    /// <summary>
    /// When School has nothing for the requested level (for example level 5), the level 1 entry is
    /// returned instead, along with a warning.
    /// </summary>
    public UnitImprovement getUnitImprovementByLevel(EntityData entity, int level)
    {
        UnitImprovement currentLevel = School.Instance.getUnitImprovementByEntityAndLevel(entity, level);
        if (currentLevel == null)
        {
            Debug.LogWarning("Unit " + entity.name + " not loaded in game progress");
            currentLevel = School.Instance.getUnitImprovementByEntityAndLevel(entity, 1);
        }
        return currentLevel;
    }

    /// <summary>
    /// Prefers the improvement already under way for the entity, and only when there is none
    /// returns the next one from School.
    /// </summary>
    public UnitImprovement getProgressFor(EntityData entityData)
    {
        UnitImprovement inProgress = School.Instance.getUnitImprovementInProgressByEntity(entityData);
        if (inProgress != null)
        {
            return inProgress;
        }

        UnitImprovement next = School.Instance.getNextUnitImprovementByEntity(entityData);

        return next;
    }

    public GeneralImprovement getProgressFor(GeneralImprovementType type)
    {
        GeneralImprovement inProgress = School.Instance.getGeneralImprovementInProgressByType(type);
        if (inProgress != null)
        {
            return inProgress;
        }

        GeneralImprovement next = School.Instance.getNextGeneralImprovementByType(type);

        return next;
    }

    public UnitImprovement getCurrentUnitImprovementByEntity(EntityData entity)
    {
        return School.Instance.getCurrentUnitImprovementByEntity(entity);
    }

    public UnitImprovement getNextUnitImprovementByEntity(EntityData entity)
    {
        return School.Instance.getNextUnitImprovementByEntity(entity);
    }

    /// <summary>
    /// True when no listed improvement is unreached, so an empty list counts as reached.
    /// </summary>
    public bool areUnitImprovementsReached(List<UnitImprovement> improvements)
    {
        return !improvements.Exists(delegate (UnitImprovement improvement)
        {
            return !isUnitImprovementReached(improvement);
        });
    }

    /// <summary>
    /// A unit with no current level has reached nothing. Otherwise any current level at or above
    /// the required one counts, so current 3 meets a requirement of 2.
    /// </summary>
    public bool isUnitImprovementReached(UnitImprovement improvement)
    {
        UnitImprovement currentLevel = School.Instance.getCurrentUnitImprovementByEntity(improvement.EntityRelated);
        return currentLevel != null ? currentLevel.Level >= improvement.Level : false;
    }

    /// <summary>
    /// These three return the Level of the current general improvement of one type, while the calc
    /// methods below leave their values entirely to School.
    /// </summary>
    public int getUnitLimitLevel()
    {
        return School.Instance.getCurrentGeneralImprovementByType(GeneralImprovementType.UnitLimitLevel).Level;
    }

    public int getBreedingLevel()
    {
        return School.Instance.getCurrentGeneralImprovementByType(GeneralImprovementType.BreedingLimitLevel).Level;
    }

    public int getSlotAmountLevel()
    {
        return School.Instance.getCurrentGeneralImprovementByType(GeneralImprovementType.SlotAmountBreeding).Level;
    }

    public int calcUnitLimit()
    {
        return School.Instance.getUnitLimit();
    }

    public int calcBreedingLimit()
    {
        return School.Instance.getBreedingLimit();
    }

    public int calcUnitInGameLimit()
    {
        return School.Instance.getUnitInGameLimit();
    }

    public bool hasAutoLoot()
    {
        return School.Instance.hasAutoLoot();
    }
    public int calcBreedingSlotAmount()
    {
        return School.Instance.getBreedingSlotAmount();
    }

    public int calcDeploySlotAmount()
    {
        return School.Instance.getDeploySlotAmount();
    }

    public int calcDropPercentage()
    {
        return School.Instance.getDropPercentage();
    }

    public int calcMultiDropPercentage()
    {
        return School.Instance.getMultiDropPercentage();
    }    

    /// <summary>
    /// A TotalTime of 0 or less skips the timer. Otherwise, setting InProgress stamps the cost's
    /// checkpoint with the current time, which updateProgress later measures elapsed time from.
    /// </summary>
    public void startImprovement(UnitImprovement unitImprovement)
    {
        if (unitImprovement.Cost.TotalTime <= 0)
        {
            immediateImprovement(unitImprovement);
        }
        else
        {
            unitImprovement.Cost.InProgress = true;
            ImprovementSuscriptor.Instance.postSelectedNotification(unitImprovement.EntityRelated);
            Persister.SaveSchoolData();
        }
    }

    /// <summary>
    /// Progress 1 is what isDone checks. Listeners get the improved notification before the school
    /// data is saved.
    /// </summary>
    public void immediateImprovement(UnitImprovement unitImprovement)
    {
        unitImprovement.Progress = 1;
        ImprovementSuscriptor.Instance.postImprovedNotification(unitImprovement.EntityRelated);
        Persister.SaveSchoolData();
    }

    /// <summary>
    /// Zeroes progress but posts the same improved notification, so listeners refresh.
    /// </summary>
    public void removeImprovement(UnitImprovement unitImprovement)
    {
        unitImprovement.Progress = 0;
        ImprovementSuscriptor.Instance.postImprovedNotification(unitImprovement.EntityRelated);
        Persister.SaveSchoolData();
    }

    /// <summary>
    /// General improvements take the same two paths as unit ones, with notifications keyed by type
    /// instead of entity.
    /// </summary>
    public void startImprovement(GeneralImprovement generalImprovement)
    {
        if (generalImprovement.Cost.TotalTime <= 0)
        {
            generalImprovement.Progress = 1;
            ImprovementSuscriptor.Instance.postImprovedNotification(generalImprovement.Type);
            Persister.SaveSchoolData();
        }
        else
        {
            generalImprovement.Cost.InProgress = true;
            ImprovementSuscriptor.Instance.postSelectedNotification(generalImprovement.Type);
            Persister.SaveSchoolData();
        }
    }

    /// <summary>
    /// Each pass waits, then advances every in-progress unit improvement from its checkpoint. The
    /// next pass is scheduled after the smallest TimeLeft among the unfinished ones, capped at 10
    /// seconds; for example, times left of 4.2 and 30 give a 4.2 second wait.
    /// </summary>
    public IEnumerator checkUnitImproved(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        List<UnitImprovement> unitImprovementsInProgress = School.Instance.getUnitImprovementsInProgress();

        //Time until next check start
        float lesserTimeUntilNextCheck = 10f;

        if (unitImprovementsInProgress.Count > 0)
        {
            List<UnitImprovement> doneUnitImprovements = new List<UnitImprovement>();
            foreach (UnitImprovement unitImprovement in unitImprovementsInProgress)
            {
                unitImprovement.updateProgress();
                if (unitImprovement.Progress >= 1)
                {
                    doneUnitImprovements.Add(unitImprovement);
                    ImprovementSuscriptor.Instance.postImprovedNotification(unitImprovement.EntityRelated);
                }
                else
                {
                    float newTimeUntilNextCheck = unitImprovement.TimeLeft;
                    //set the lesser time for next check
                    if (newTimeUntilNextCheck < lesserTimeUntilNextCheck)
                    {
                        lesserTimeUntilNextCheck = newTimeUntilNextCheck;
                    }
                }
            }
            
            // One save per pass, after every entry is updated, so the checkpoints moved by
            // updateProgress are stored together.
            Persister.SaveSchoolData();
        }

        // The coroutine restarts itself through CoroutineSingleton instead of looping, so it keeps
        // polling while CoroutineSingleton runs it, and starting it twice gives two chains.
        CoroutineSingleton.Instance.StartCoroutine(checkUnitImproved(lesserTimeUntilNextCheck));
    }

    /// <summary>
    /// Uses the same polling scheme as checkUnitImproved, applied to general improvements.
    /// </summary>
    public IEnumerator checkGeneralImprovementDone(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        List<GeneralImprovement> generalImprovementsInProgress = School.Instance.getGeneralImprovementsInProgress();

        //Time until next check start
        float lesserTimeUntilNextCheck = 10f;

        if (generalImprovementsInProgress.Count > 0)
        {
            List<GeneralImprovement> doneGeneralImprovements = new List<GeneralImprovement>();
            foreach (GeneralImprovement generalImprovement in generalImprovementsInProgress)
            {
                generalImprovement.updateProgress();
                if (generalImprovement.Progress >= 1)
                {
                    doneGeneralImprovements.Add(generalImprovement);
                    ImprovementSuscriptor.Instance.postImprovedNotification(generalImprovement.Type);
                }
                else
                {
                    float newTimeUntilNextCheck = generalImprovement.TimeLeft;
                    //set the lesser time for next check
                    if (newTimeUntilNextCheck < lesserTimeUntilNextCheck)
                    {
                        lesserTimeUntilNextCheck = newTimeUntilNextCheck;
                    }
                }
            }

            Persister.SaveSchoolData();
        }

        CoroutineSingleton.Instance.StartCoroutine(checkGeneralImprovementDone(lesserTimeUntilNextCheck));
    }

    /// <summary>
    /// Puts progress back to a starting state. General improvements at level 0, and non-Autoloot
    /// ones at level 1, count as done; unit improvements count as done only at level 1 and only
    /// when UnitLocks does not lock the unit. Everything else goes to 0. In-progress flags and
    /// checkpoints are untouched, and nothing is saved here.
    /// </summary>
    public void Reset()
    {
        List<GeneralImprovement> allGeneralImprovements = School.Instance.getAllGeneralImprovements();

        foreach (GeneralImprovement generalImprovement in allGeneralImprovements)
        {
            // For example, Autoloot level 1 gets 0, while SlotAmountBreeding level 1 and Autoloot
            // level 0 both get 1.
            if((generalImprovement.Type != GeneralImprovementType.Autoloot && generalImprovement.Level == 1) || generalImprovement.Level == 0)
            {
                generalImprovement.Progress = 1;
            }
            else
            {
                generalImprovement.Progress = 0;
            }
            
        }

        List<UnitImprovement> allUnitsImprovements = School.Instance.getAllUnitsImprovements();
        UnitLocks locks = UnitLocks.getUnitLocks();

        foreach (UnitImprovement unitImprovement in allUnitsImprovements)
        {
            if(unitImprovement.Level == 1 && !locks.isLocked(unitImprovement.EntityRelated))
            {
                unitImprovement.Progress = 1;
            }
            else
            {
                unitImprovement.Progress = 0;
            }
        }
    }
}
