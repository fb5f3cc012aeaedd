/*
 * Drives the unit selection screen before a level. It sets the weight budget from the selected
 * LevelData, fills the squad slots with the level's fixed units and any selection kept from an
 * earlier visit, and lets the game start only once no further unit fits. The chosen units are
 * handed to gameplay in a PassData object, which LoadRetry reads back on a retry. It also builds
 * the objectives list, the reward preview and the grid of enemies, and other scripts reach it
 * through the Instance lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Sprites for one unit's levels 1 to 4 and for its maximum level, set in the inspector.
/// </summary>
[System.Serializable]
public class UnitLvlSprites
{
    public Sprite lvl1Spr;
    public Sprite lvl2Spr;
    public Sprite lvl3Spr;
    public Sprite lvl4Spr;
    public Sprite lvlMaxSpr;
}

public class UnitsToSendController :
    MonoBehaviour,
    UnitSuscriptor.IUnitCreationFinished,
    IMonoBehaviour
{
    private static UnitsToSendController instance;
    [SerializeField] Text titleTxt;
    [SerializeField] Text zombiesTxt;
    [SerializeField] Text humansTxt;
    [SerializeField] Text misionTxt;
    [SerializeField] Text rewardTxt;

    private int maxWeight = 100;
    [SerializeField] int totalUnitsToSend;
    [SerializeField] int totalUnitWeightToSend;

    [SerializeField] Canvas mainCanvas;

    [SerializeField] SlotsSetController slotsSetController;
    [SerializeField] List<SlotUnitCreatedDraggable> slotsUnitCreated;

    [SerializeField] GameObject weightContainer;
    [SerializeField] Text weightTxt;
    [SerializeField] Text levelDataTxt;

    [SerializeField] Transform objectivesDescriptionContainer;
    [SerializeField] ObjectiveIndicator objectivePrefab;
    [SerializeField] RewardPreview rewardPreviewContainer;
    [SerializeField] GridLayoutGroup humanGrid;
    [SerializeField] EnemyPreviewController enemyPreviewPrefab;

    [SerializeField] GameObject breedBtn;
    [SerializeField] GameObject schoolBtn;
    [SerializeField] GameObject workshopBtn;

    private GameObject loadingPanel;

    private bool loadedFirstTime = false;

    [Serializable]
    public class UnitKindSet
    {
        [SerializeField]
        List<EntityData> entities;
        public List<EntityData> Entities { get { return entities; } }

        [SerializeField]
        private EntityData unitSent;
        public EntityData UnitSent { get { return unitSent; } set { unitSent = value; } }
    }

    [SerializeField]
    private List<UnitKindSet> unitKindSets;

    [SerializeField]
    GameObject gameplayGUIGO;

    public static UnitsToSendController Instance
    {
        get
        {
            if (instance == null)
            {
                // Looked up in the scene on first use; stays null when no controller exists in the
                // scene.
                instance = FindObjectOfType<UnitsToSendController>();
            }
            return instance;
        }
    }

    public int TotalUnitsToSend
    {
        get
        {
            return totalUnitsToSend;
        }
        set
        {
            totalUnitsToSend = value;
        }
    }

    public int TotalUnitWeightToSend {
        get
        {
            return totalUnitWeightToSend;
        }
        set
        {
            totalUnitWeightToSend = value;
            // Goes through Weight so the "weight/max" text is refreshed along with the value.
            Weight = totalUnitWeightToSend;
        }
    }

    public int MaxWeight
    {
        get
        {
            return maxWeight;
        }
        set
        {
            maxWeight = value;
            Weight = totalUnitWeightToSend;
        }
    }

    public int Weight
    {
        get
        {
            return totalUnitWeightToSend;
        }
        private set
        {
            totalUnitWeightToSend = value;
            // Shows, for example, "40/100". The MaxWeight setter also runs this, so the text
            // follows budget changes.
            weightTxt.text = Weight + "/" + MaxWeight;
        }
    }

    // Use this for initialization
    void Start () {
        weightContainer.SetActive(true);

        breedBtn.SetActive(false);
        workshopBtn.SetActive(false);
        schoolBtn.SetActive(false);

        // Guarded so the restore and slot fill run only once; OnTransitionTo also sets the flag
        // when another script calls it first.
        if (!loadedFirstTime)
        {
            loadedFirstTime = true;
            LoadRetry();

            OnTransitionTo();
        }

        // Registers for unit creation so that slots refresh through OnUnitCreationFinished.
        UnitSuscriptor.Instance.addObserver(this);
    }

    public void LoadRetry()
    {
        PassData pd = FindObjectOfType<PassData>();
        if (pd != null)
        {
            slotsSetController.LevelSelected = LevelLoading.Instance.LevelSelected;

            Hashtable unitsRecieved = pd.data;
            slotsSetController.setUnitsToSend((List<UnitDetail>)unitsRecieved["UnitsSet"]);

            // Destroyed after reading, so a later LoadRetry cannot apply the same units again.
            Destroy(pd.gameObject);
        }
    }

    public void GoToLevel()
    {
        // The game starts only with at least one unit and when CanAddMoreUnits finds nothing else
        // that fits, so the player must fill the budget as far as the available units allow.
        if (TotalUnitsToSend > 0 && !CanAddMoreUnits())
        {
            PassUnitsData();

            gameObject.SetActive(false);
            gameplayGUIGO.SetActive(true);

            NotificationCenterCS.DefaultCenter.PostNotification(this, "OnGameStarted");
        }
        else
        {
            Lang lang = LanguageManager.Instance.GetLang();
            Canvas canvas = GameObject.Find("Canvas Messages").GetComponent<Canvas>();
            ShowMessage.createMessage(lang.getString("Send_SpaceLeft"), canvas);
        }
    }

    public bool CanAddMoreUnits()
    {
        //no hay, ya se mando el peso maximo 
        if (Weight >= MaxWeight) return false;
        
        LevelData ld = LevelData.getSelectedLevel();

        List<EntityData> zombiesAvailableNotUsed = new List<EntityData>();

        // Collects available units (unlocked and in stock) that no slot holds yet.
        slotsUnitCreated.ForEach(slotUnitCreated => {
            if (!slotUnitCreated.Locked && slotUnitCreated.Amount > 0)
            {
                SlotSet zombiePositionSlot = slotsSetController.Slots.Find(slotSet => slotSet.ZombieEntity == slotUnitCreated.entityRelated);
                if (zombiePositionSlot == null)
                {
                    zombiesAvailableNotUsed.Add(slotUnitCreated.entityRelated);
                }
            }
        });

        int slotsSetCount = slotsSetController.Slots.Count;
        int zombiesAvailableNotUsedCount = zombiesAvailableNotUsed.Count;

        for (int i = 0; i < slotsSetCount; i++)
        {
            SlotSet slotSet = slotsSetController.Slots[i];

            if (!slotSet.Locked)
            {
                // Slots with an index below the fixed-unit count hold the level's fixed units and
                // are never offered more.
                if(ld.FixedUnits.Count <= i) //no es zombie fijo
                {
                    // A slot holding an entity that is still in stock can take one more if it
                    // fits. With weight 95, max 100 and unit weight 5, 100 <= 100, so it returns
                    // true.
                    if (slotSet.ZombieEntity != null && slotsUnitCreated.Exists(slotUnitCreated => slotUnitCreated.entityRelated == slotSet.ZombieEntity && slotUnitCreated.Amount > 0) && Weight + slotSet.ZombieEntity.Weight <= MaxWeight)
                    {
                        return true;
                    }
                    else
                    {
                        // A slot whose Remaining is zero can take any unused available unit that
                        // still fits.
                        if (slotSet.Remaining == 0)
                        {
                            for (int j = 0; j < zombiesAvailableNotUsedCount; j++)
                            {
                                EntityData zombieEntity = zombiesAvailableNotUsed[j];
                                if (Weight + zombieEntity.Weight <= MaxWeight)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }

            }
        }

        return false;
    }

    public void PassUnitsData()
    {
        Hashtable ht = new Hashtable();

        List<UnitDetail> udList = slotsSetController.getUnitsToSend();
        ht.Add("UnitsSet", udList);

        // Stored under the "UnitsSet" key that LoadRetry reads back.
        PassData.createPassData("UnitsSet", ht);
    }

    public void OnLanguageChanged ()
    {
        Lang lang = LanguageManager.Instance.GetLang();
        titleTxt.text = lang.getString("UnitSelectionMenu_Title");
        zombiesTxt.text = lang.getString("UnitSelectionMenu_Zombies");
        humansTxt.text = lang.getString("UnitSelectionMenu_Humans");
        misionTxt.text = lang.getString("UnitSelectionMenu_Mission");
        rewardTxt.text = lang.getString("UnitSelectionMenu_Reward");
    }

    public void OnTransitionTo()
    {
        LevelData ld = LevelData.getSelectedLevel();
        loadedFirstTime = true;

        // All-fixed levels have nothing to choose, so the slots are filled and the game starts at
        // once. Procedural levels wait for the OnEnemiesLoaded notification, because their budget
        // depends on the human weight.
        if (ld.AllFixed)
        {
            UpdateZombies();
            GoToLevel();
        }
        else if (ld.IsProcedural)
        {
            NotificationCenterCS.DefaultCenter.AddObserver(this, "OnEnemiesLoaded");
        }
        else
        {
            UpdateZombies();
        }
    }

    public void OnEnemiesLoaded()
    {
        UpdateZombies();
    } 

    public void OnUnitCreationFinished (EntityData entityData, int amount)
    {
        foreach (SlotUnitCreatedDraggable slotUnitCreated in slotsUnitCreated)
        {
            if (entityData == slotUnitCreated.entityRelated)
            {
                // Only the slot for the entity just produced is reinitialized, so it picks up its
                // new count.
                slotUnitCreated.Initialize();
            }
        }
    }

    public void UpdateZombies ()
    {
        LevelData ld = LevelData.getSelectedLevel();

        List<UnitDetail> unitsSetsPreviouslySet = new List<UnitDetail>();
        // A previous selection is kept only when returning to the same level; otherwise the slots
        // start empty.
        if (ld == slotsSetController.LevelSelected)
        {
            unitsSetsPreviouslySet = slotsSetController.getUnitsToSend();
        }

        slotsSetController.Clean();

        slotsUnitCreated.ForEach(slotUnit => slotUnit.Initialize());

        int index = 0;

        // Procedural levels derive the budget from the summed human weight; other levels use their
        // set MaxWeight.
        MaxWeight = ld.IsProcedural ? ld.calcWeightForProceduralGeneratedLevel(Entity.calcHumansWeight()) : ld.MaxWeight;
        Weight = 0;

        List<FixedUnitDetail> fixedUnits = ld.FixedUnits;
        // Fixed units take the first slots in order, and any beyond the slot count are dropped by
        // the break.
        for (; index < fixedUnits.Count; index++)
        {
            if (index < slotsSetController.Slots.Count)
            {
                FixedUnitDetail fixedUnit = fixedUnits[index];
                SlotSet slotSet = slotsSetController.Slots[index];
                slotSet.setUnitDetail(fixedUnit, true);

                TotalUnitsToSend += fixedUnit.Quantity;
                TotalUnitWeightToSend += (fixedUnit.EntityDataRelated.Weight * fixedUnit.Quantity);
            }
            else
            {
                break;
            }
        }

        if (unitsSetsPreviouslySet.Count > 0)
        {
            int unSentCount = unitsSetsPreviouslySet.Count;
            // Starts at index, the number of fixed units placed, so that many leading entries of
            // the saved list are skipped.
            for (int unitIndex = index; unitIndex < unSentCount; unitIndex++)
            {
                UnitDetail unitDetToSend = unitsSetsPreviouslySet[unitIndex];
                SlotUnitCreated slotUnitCreated = slotsUnitCreated.Find(obj => obj.entityRelated == unitDetToSend.EntityDataRelated);
                int maxAmount = int.MaxValue;
                int zomAmount = Mathf.Min(maxAmount, unitDetToSend.Quantity);

                if (zomAmount > 0)
                {
                    if (ld.IsProcedural)
                    {
                        // On procedural levels, a saved amount is cut to what fits. With max 100
                        // and current 80, 3 units of weight 10 would reach 110, so the amount
                        // becomes 20 / 10 = 2.
                        if ((TotalUnitWeightToSend + (zomAmount * unitDetToSend.EntityDataRelated.Weight)) > MaxWeight)
                        {
                            zomAmount = (MaxWeight - TotalUnitWeightToSend) / unitDetToSend.EntityDataRelated.Weight;
                        } 
                    }
                    if (zomAmount <= 0)
                    {
                        // Nothing fits, so the entry is skipped without using a slot.
                        continue;
                    }

                    // index advances only when a unit is placed, so saved units fill the slots
                    // after the fixed ones without gaps.
                    slotsSetController.Slots[index++].setUnitDetail(new UnitDetail(unitDetToSend.EntityDataRelated, zomAmount), false);
                    TotalUnitsToSend += zomAmount;
                    TotalUnitWeightToSend += (zomAmount * unitDetToSend.EntityDataRelated.Weight);
                }
            }
        }

        // Remembered so the next UpdateZombies can tell whether the saved selection belongs to the
        // same level.
        slotsSetController.LevelSelected = LevelData.getSelectedLevel();
    }

    public void UpdateObjectives ()
    {
        LevelData ld = LevelData.getSelectedLevel();

        int objectivesDone = ld.LevelProgress.ObjectivesDone;

        levelDataTxt.text = ld.LevelZone + " - " + ld.LevelNumber;

        objectivesDescriptionContainer.getAllChildren(true).ForEach(obj => Destroy(obj.gameObject));

        foreach (Objective objective in ld.Objectives)
        {
            ObjectiveIndicator desc = Instantiate(objectivePrefab);
            desc.transform.SetParent(objectivesDescriptionContainer);
            desc.transform.localScale = Vector3.one;
            desc.transform.localPosition = Vector3.zero;

            desc.setObjectiveInMenu(objective, objectivesDone > 0, ld);
            // Counts down so the first ObjectivesDone objectives show as done. With 2 done and 3
            // objectives, the third shows as not done.
            objectivesDone--;
        }

        LevelProgress lp = ld.LevelProgress;
        if (!ld.OutsideReward)
        {
            LevelReward lR;
            // A passed level previews its repeat reward; an unpassed one previews its first-time
            // reward.
            if (lp.Passed)
                lR = ld.Reward;
            else
                lR = ld.RewardFirstTime;
            rewardPreviewContainer.Reward = lR;
            rewardPreviewContainer.ShowReward();
        }
    }

    public void UpdateHumans ()
    {
        LevelData ld = LevelData.getSelectedLevel();
        List<LevelLayout.LineData> humansLines = ld.LevelLayout.Lines;

        CleanGrid();

        // The grid's constraint count is the number of cells in the first line, so every line is
        // laid out with that many.
        int rowCount = humansLines[0].Cells.Count;
        humanGrid.constraintCount = rowCount;

        int z = -1;
        foreach (LevelLayout.LineData lD in humansLines)
        {
            foreach(LevelLayout.CellData cell in lD.Cells)
            {
                EnemyPreviewController epc = Instantiate(enemyPreviewPrefab);
                epc.transform.SetParent(humanGrid.transform, false);
                epc.setEntity(cell.Enemy);
                // Each line sits one unit lower in z than the line before it: the first line at
                // -1, the second at -2.
                epc.transform.localPosition = new Vector3(epc.transform.position.x, epc.transform.position.y, z);
            }
            z--;
        }
    }

    public void CleanGrid ()
    {
        humanGrid.transform.getAllChildren(true).ForEach(obj => Destroy(obj.gameObject));
    }

    public bool exists()
    {
        // Unity's overloaded equality makes this false once the component is destroyed, not only
        // when the reference is null.
        return this != null;
    }

    public bool IsSameKind(EntityData entity1, EntityData entity2)
    {
        // True only when a single kind set contains both entities.
        UnitKindSet uks = unitKindSets.Find(kindSet => kindSet.Entities.Contains(entity1) && kindSet.Entities.Contains(entity2));
        return uks != null;
    }

    public bool IsEntityKindFree(EntityData entity)
    {
        return true;
    }

    public void AddEntityKind(EntityData entity)
    {
        UnitKindSet uks = unitKindSets.Find(kindSet => kindSet.Entities.Contains(entity));
        // The entity must belong to some kind set; otherwise Find returns null and reading
        // UnitSent throws.
        if (uks.UnitSent != entity) uks.UnitSent = entity;
    }

    public void RemoveEntityKind(EntityData entity)
    {
        UnitKindSet uks = unitKindSets.Find(kindSet => kindSet.Entities.Contains(entity));
        // Clears the sent unit only if it is this entity, so removing a different member leaves
        // the kind marked as sent.
        if (uks.UnitSent == entity) uks.UnitSent = null;
    }
}
