/*
 * Sets up the deploy bar of up to six unit slots and drives how a selected unit is placed on a
 * line or on a cell. On start it fills the slots from one of three sources, builds a grid of cell
 * buttons from the level layout, and subscribes to game notifications by method name. Setting
 * Selected switches between line buttons and range-limited cell buttons, and the deploy methods
 * hand the chosen line and cell to the selected slot. Two timers kept in Update drive the hints:
 * an arrow pointing at a slot, or a pulse on the line or cell buttons when nothing has happened
 * for five seconds. Slot counts are also checked after kills and end-point arrivals to announce
 * when no units are left.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SlotsDeployController : MonoBehaviour
{
    /// <summary>
    /// Slot whose unit is placed by the next line or cell click; change it through Selected so the
    /// buttons and timers follow.
    /// </summary>
    [SerializeField]
	private SlotDeploy selected;
    public ClickThisIndicator indicatorPrefab;

    [SerializeField] private CellButton cellBtnPrefab;

    [SerializeField]
    private GameObject lineBtnsParent;
    
    [SerializeField]
    private GameObject cellBtnsParent;

    [SerializeField]
    private List<Button> lineBtns;
    
    [SerializeField] private List<LineButton> linesInGameplay;
    
    [SerializeField]
    private List<CellButton> cellsBtns;
    
    
    /// <summary>
    /// Child slots collected in Start; their order drives slot filling, the auto-select in Update
    /// and the arrow target.
    /// </summary>
    private List<SlotDeploy> slots;

    #region Select Deploy Behaviour
    /// <summary>
    /// Seconds since the last selection change or ended pulse; above 5 it triggers the arrow or the
    /// pulse hints.
    /// </summary>
    private float timeSinceLastSelection;
    /// <summary>
    /// Seconds since the last deploy attempt, successful or not; the pulse also needs this above 5.
    /// </summary>
    private float timeSinceLastDeploy;
    /// <summary>
    /// Arrow instance currently shown; while it is non-null no further arrow is created.
    /// </summary>
    private ClickThisIndicator showingArrow;
    private bool makingLinesShine;
    private bool makingCellsShine;

    #endregion

    private UnitsInventory unitsInventory;

    #region Tweeners

    /// <summary>
    /// Tweens of the running line pulse, kept so endPreviousShines can complete them early.
    /// </summary>
    private List<Tween> lineTweens;
    private List<Tween> cellTweens;

    #endregion

    public SlotDeploy Selected
    {
        get { return selected; }
        // Restarts the idle timer and finishes any arrow on every assignment, including null. A
        // null value leaves both button sets as they were.
        set
        {
            selected = value;
            timeSinceLastSelection = 0;

            if (showingArrow != null)
            {
                showingArrow.Finish();
            }

            if (selected != null)
            {
                // Line units use the per-line buttons and gameplay lines; cell units hide those
                // and show only the cells within the unit's range.
                if (selected.ZombieEntity.DeployInfoData.line)
                {
                    lineBtnsParent.SetActive(true);
                    linesInGameplay.ForEach(obj => obj.Interactable = true);
                    cellBtnsParent.SetActive(false);
                }
                else
                {
                    lineBtnsParent.SetActive(false);
                    linesInGameplay.ForEach(obj => obj.Interactable = false);
                    cellBtnsParent.SetActive(true);
                    this.SetCellsDeployFor(selected.ZombieEntity);
                }
            }
        }
    }

    public bool lineUnitSelected
    {
        get { return selected != null && selected.ZombieEntity.DeployInfoData.line; }
    }

    public bool cellUnitSelected
    {
        get { return selected != null && !selected.ZombieEntity.DeployInfoData.line; }
    }

    public List<SlotDeploy> Slots
    {
        get { return slots; }
    }

    #region Unity Callbacks

    // Use this for initialization
    void Start ()
    {
        // Slots are taken in hierarchy order; index i of this list is filled with the i-th
        // configured unit.
        this.slots = new List<SlotDeploy>(this.GetComponentsInChildren<SlotDeploy>());

        this.unitsInventory = UnitsInventory.getUnitsInventory();

        PassData givenData = GameObject.FindObjectOfType<PassData>();

        // At most six slots are filled; slots at or after the configured count are hidden. With
        // four units, slots 0–3 get units and 4–5 are deactivated.
        int slotsToUse = 6;
        int totalSlotsConfigured;
        LevelData levelConfig = LevelLoading.Instance.LevelSelected;

        // Units come from, in this priority: data handed over on return from the inventory, the
        // level's fixed units, or the player's inventory.
        if (givenData != null) //We are entering from back-press unit inventory
        {
            List<UnitDetail> previousUnitsToUse = (List<UnitDetail>)givenData.data["UnitsSet"];

            totalSlotsConfigured = previousUnitsToUse.Count; //inventory has configured all slots
            int totalSlotsToShow = Mathf.Max(totalSlotsConfigured, slotsToUse);
            for (int i = 0; i < totalSlotsToShow; i++)
            {
                SlotDeploy slot = slots[i];
            
                if (i < totalSlotsConfigured)
                {
                    slot.setUnitDetail(previousUnitsToUse[i]);
                }
                else //Hidden Option
                {
                    slot.gameObject.SetActive(false);
                }
            }
            
            // Keeps a separate copy of the list the player had before going to the inventory.
            GameManager.Instance.UnitsOriginallySet = new List<UnitDetail>(previousUnitsToUse);//originally set by player before going to inventory

            // The hand-over object is destroyed after reading so a later start falls through to
            // the other sources.
            GameObject.Destroy(givenData.gameObject);
        }
        else if (levelConfig.AllFixed) //The level has all units fixed (preconfigured)
        {
            totalSlotsConfigured = levelConfig.FixedUnits.Count;
            int totalSlotsToShow = slotsToUse;
            
            for (int i = 0; i < totalSlotsToShow; i++)
            {
                SlotDeploy slot = slots[i];

                if (i < totalSlotsConfigured)
                {
                    slot.setUnitDetail(levelConfig.FixedUnits[i]);
                }
                else //Hidden Option
                {
                    slot.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            totalSlotsConfigured = this.unitsInventory.UnitDetails.Count;

            int totalSlotsToShow = slotsToUse; //how much slots to show
            for (int i = 0; i < totalSlotsToShow; i++)
            {
                SlotDeploy slot = slots[i];

                if (i < totalSlotsConfigured)
                {
                    slot.setUnitDetail(this.unitsInventory.UnitDetails[i]);
                }
                else
                {
                    slot.gameObject.SetActive(false);
                }
            }
        }

        // Builds the cell buttons now instead of waiting for a notification; the argument is
        // unused by that method.
        this.OnEnemiesLoaded(null); //Enemies are loaded by this time (level 0-0 fashion)

        // Each AddObserver subscribes this object to the notification of the same name, which
        // calls the public method of that name below.
        NotificationCenterCS.DefaultCenter.AddObserver(this, "OnEnemyKilled");
        NotificationCenterCS.DefaultCenter.AddObserver(this, "OnEndPointReached");

        NotificationCenterCS.DefaultCenter.AddObserver(this, "OnLineStartDenied");
        NotificationCenterCS.DefaultCenter.AddObserver(this, "OnLineDenied");
        
        NotificationCenterCS.DefaultCenter.AddObserver(this, "OnGameFinished");
    }

    // Update is called once per frame
    void Update ()
    {
        // No selection, hints or timers during the tutorial, after the game ends, or before the
        // level is loaded.
        if (TutorialController.Instance.Active || GameManager.Instance.IsFinished || !LevelLoading.Instance.LevelLoaded)
            return;
        
        if (Selected == null)
        {
            // Turns on the toggle of the first slot that still has units, so a unit is picked
            // automatically; runs each frame while Selected stays null.
            foreach (SlotDeploy slot in Slots)
            {
                if (slot.Remaining > 0)
                {
                    slot.Toggle.isOn = true;
                    break;
                }
            }
        }

        // After 5 idle seconds with no usable selection, an arrow points at the first slot that
        // still has units.
        if (timeSinceLastSelection > 5 && showingArrow == null && (selected == null || selected.Remaining <= 0))
        {
            this.showArrow();
        }
        else if(timeSinceLastSelection > 5 && timeSinceLastDeploy > 5 && selected != null && selected.Remaining > 0)
        {
            if (this.Selected.isLineDeploy() && !this.makingLinesShine)
            {
                this.makeLinesShine();
            }
            else if(!this.Selected.isLineDeploy() && !this.makingCellsShine)
            {
                this.makeCellsShine();
            }
        }
        else
        {
            // The timers grow only when neither hint starts; endPreviousShines and the deploy
            // methods set them back to zero.
            this.timeSinceLastSelection += Time.deltaTime;
            this.timeSinceLastDeploy += Time.deltaTime;
        }
    }

    #endregion

    #region Unit Allocation Management

    public void deployUnitInLine(Line line)
    {
        Lang lang = LanguageManager.Instance.GetLang();
        // A line deploy needs a selection and a line that accepts normal deploys; a blocked line
        // reports before a missing selection.
        if (this.selected != null && line.CanDeployNormally)
        {
            this.endPreviousShines();
            this.selected.LineRef = line;
            // Cell 0 is passed for whole-line deploys; cell deploys pass a 1-based cell number.
            this.selected.CreateZombie(0);
        }
        else if (!line.CanDeployNormally)
        {
            ShowMessage.createMessage(lang.getString("Deploy_CantDeployToLine"), GameObject.Find("Canvas Messages").GetComponent<Canvas>());
        }
        else
        {
            ShowMessage.createMessage(lang.getString("Deploy_HaveToSelectUnit"), GameObject.Find("Canvas Messages").GetComponent<Canvas>());
        }

        // Reset even when only a message was shown, so any attempt postpones the pulse hint.
        this.timeSinceLastDeploy = 0;
    }

    public void deployUnitInCell(Line line, int cell)
    {
        Lang lang = LanguageManager.Instance.GetLang();
        // Unlike line deploy, a cell deploy checks only that the line is active.
        if (this.selected != null && line.Active)
        {
            this.endPreviousShines();
            this.selected.LineRef = line;
            this.selected.CreateZombie(cell);
        }
        else if (!line.Active)
        {
            ShowMessage.createMessage(lang.getString("Deploy_CantDeployToLine"),GameObject.Find("Canvas Messages").GetComponent<Canvas>());
        }
        else
        {
            ShowMessage.createMessage(lang.getString("Deploy_HaveToSelectUnit"), GameObject.Find("Canvas Messages").GetComponent<Canvas>());
        }

        this.timeSinceLastDeploy = 0;
    }
    #endregion

    #region Game Over Controller

    /// <summary>
    /// Skipped after the game ends, so no extra notification is posted.
    /// </summary>
    public void OnEnemyKilled()
    {
        if (!GameManager.Instance.IsFinished)
        {
            this.checkIfNoMoreUnitsAvailable();
        }
    }

    public void OnEndPointReached(NotificationCenterCS.Notification notification)
    {
        Entity entityThatTriggered = notification.sender.GetComponent<Entity>();

        // Only arrivals of the player's own units trigger the check; enemies reaching the end are
        // ignored.
        if (!entityThatTriggered.IsEnemy) //is a zombie entity triggering endpoint reached
        {
            this.checkIfNoMoreUnitsAvailable();
        }
    }

    /// <summary>
    /// Units count as available while any slot has remaining units, any zombie entity exists, or
    /// any dropped zombie object is in the scene. Only when all three are empty is
    /// OnNoMoreUnitsAvailable posted, and that can happen again on each later check.
    /// </summary>
    private void checkIfNoMoreUnitsAvailable()
    {
        bool available = false;
        //if any slot is populated then some zombies are still available
        foreach (SlotDeploy slot in this.slots)
        {
            if (slot.Remaining > 0)
            {
                available = true;
                break;
            }
        }

        List<Entity> myZombies = Entity.findAllZombies();
        available = available || myZombies.Count > 0;//if there's any zombie on the map, they are still available

        ZombieDroppedInGame[] myZombiesDropped = GameObject.FindObjectsOfType<ZombieDroppedInGame>();
        available = available || myZombiesDropped.Length > 0;//if there's any zombie dropped on the map, they are still available

        if (!available)
        {
            NotificationCenterCS.DefaultCenter.PostNotification(this, "OnNoMoreUnitsAvailable");
        }

    }
    #endregion

    #region Select Deploy Behaviour Methods

    private void showArrow()
    {
        foreach (SlotDeploy slot in slots)
        {
            if (slot.Remaining > 0)
            {
                // Targets the first slot in list order with units left; if none has any, no arrow
                // is created.
                showingArrow = Instantiate(this.indicatorPrefab);
                showingArrow.setTarget(slot.IndicatorPoint, ClickThisIndicator.Direction.LEFT);
                break;
            }
        }
    }

    /// <summary>
    /// Fades the disabled colour alpha of each line button to 0.5 over 0.6 s and back once (two
    /// yoyo loops).
    /// </summary>
    private void makeLinesShine()
    {
        makingLinesShine = true;
        Tween tween = null;
        
        lineTweens = new List<Tween>();
        
        for (int i = 0; i < lineBtns.Count; i++)
        {
            Button line = lineBtns[i];
            
            tween = DOTween.ToAlpha(() => line.colors.disabledColor, x =>
            {
                ColorBlock lineColor = line.colors;
                lineColor.disabledColor = x;
                line.colors = lineColor;
            }, .5f, .6f)
                .SetLoops(2, LoopType.Yoyo)
                .SetEase(Ease.OutSine);
            
            lineTweens.Add(tween);
        }
        
        // One callback, on the last tween created, ends the whole pulse; all tweens share the same
        // timing.
        if(tween != null)
            tween.OnComplete(() =>
            {
                this.endPreviousShines();
            });
    }

    /// <summary>
    /// Same pulse as makeLinesShine, applied to the normal colour of every cell button.
    /// </summary>
    private void makeCellsShine()
    {
        makingCellsShine = true;
        Tween tween = null;
        
        cellTweens = new List<Tween>();
        
        for (int i = 0; i < cellsBtns.Count; i++)
        {
            Button cell = cellsBtns[i].GetComponent<Button>();

            tween = DOTween.ToAlpha(() => cell.colors.normalColor, x =>
                {
                    ColorBlock cellColors = cell.colors;
                    cellColors.normalColor = x;
                    cell.colors = cellColors;
                }, .5f, .6f)
                .SetLoops(2, LoopType.Yoyo)
                .SetEase(Ease.OutSine);
            
            cellTweens.Add(tween);
        }
        
        if(tween != null)
            tween.OnComplete(() =>
            {
                this.endPreviousShines();
            });
    }

    /// <summary>
    /// Completing the tweens snaps them to their end, which for a two-loop yoyo is the starting
    /// alpha. The idle timer resets only if a pulse was running, so the next pulse waits another 5
    /// seconds.
    /// </summary>
    private void endPreviousShines()
    {
        if(!this.makingLinesShine && !this.makingCellsShine)
            return;

        makingLinesShine = false;
        
        if(lineTweens != null)
        {
            foreach (Tween tween in lineTweens)
            {
                tween.Complete();
            }
            
            lineTweens.Clear();
        }
        
        makingCellsShine = false;
        
        if(cellTweens != null)
        {
            foreach (Tween tween in cellTweens)
            {
                tween.Complete();
            }

            cellTweens.Clear();
        }

        this.timeSinceLastSelection = 0;
    }
    #endregion

    /// <summary>
    /// Stops at the first slot that either holds the same entity, adding the quantity, or is empty,
    /// filling it. If every slot holds another entity, the unit is not added.
    /// </summary>
    public void AddUnitDetail(UnitDetail unitDetToAdd)
    {
        int slotsAmount = this.slots.Count;

        for (int i = 0; i < slotsAmount; i++)
        {
            SlotDeploy slot = this.slots[i];
            if (slot.ZombieEntity == unitDetToAdd.EntityDataRelated) //that unit already exists
            {
                slot.AddNewEntityAmount(unitDetToAdd.Quantity);
                return;
            }

            if (slot.ZombieEntity == null) //first free slot found
            {
                slot.setUnitDetail(unitDetToAdd);
                return;
            }
        }
    }

    /// <summary>
    /// Snapshot of the slots that hold a unit, with their remaining counts, including slots at
    /// zero.
    /// </summary>
    public List<UnitDetail> getUnitDetails()
    {
        List<UnitDetail> lockedDetails = new List<UnitDetail>();

        foreach (SlotDeploy slot in Slots)
        {
            if (slot.ZombieEntity != null) //is a slot with a locked unit
            {
                lockedDetails.Add(new UnitDetail(slot.ZombieEntity,slot.Remaining));
            }
        }

        return lockedDetails;
    }
    /// <summary>
    /// Creates one button per line and cell. Every line uses the first line's cell count, so 3
    /// lines of 5 cells give 15 buttons. Line and cell numbers are 1-based, and the list is
    /// replaced on each call.
    /// </summary>
    public void OnEnemiesLoaded(NotificationCenterCS.Notification notification)
    {
        LevelData lvlData = LevelLoading.Instance.LevelSelected;
        
        int amountOfLines = lvlData.Lines.Count;
        int amountOfCells = lvlData.Lines[0].Cells.Count;

        float ratio = CameraUtil.RatioProportionToRefRatio();

        List<Line> linesInGame = new List<Line>(FindObjectsOfType<Line>());

        cellsBtns = new List<CellButton>();
        
        //Generate Cells for any possible deployment from the player        
        for (int lineIndex = 0; lineIndex < amountOfLines; lineIndex++)
        {
            LevelLayout.LineData currentLine = lvlData.Lines[lineIndex];

            for (int cell = 0; cell < amountOfCells; cell++)
            {
                LevelLayout.CellData currentCell = currentLine.Cells[cell];
                
                CellButton cellBtn = Instantiate(this.cellBtnPrefab);
                cellBtn.DeployController = this;
                cellBtn.setCell(lineIndex+1, cell+1);

                cellBtn.transform.position = Line.calcDeployCellPosition(lineIndex + 1, cell + 1,
                    lvlData.Lines[lineIndex].FirstCellOffset, lvlData.CellSize);
                // Parent is set after the world position and scale is reset to one, so the button
                // keeps its computed spot at unit scale.
                cellBtn.transform.SetParent(this.cellBtnsParent.transform);
                cellBtn.transform.localScale = Vector3.one;
                
                this.cellsBtns.Add(cellBtn);
            }
        }
    }

    /// <summary>
    /// Filters all cell buttons by line reference; the capacity only pre-sizes the list.
    /// </summary>
    private List<CellButton> getCellButtonsPerLine(Line line)
    {
        int cellsPerLine = LevelLoading.Instance.LevelSelected.Lines[0].Cells.Count;
        List<CellButton> cellsInLine = new List<CellButton>(cellsPerLine);
        cellsBtns.ForEach(obj =>
        {
            if (obj.LineRef == line)
                cellsInLine.Add(obj);
        });

        return cellsInLine;
    }
    public void SetCellsDeployFor(EntityData entity)
    {
        CellButton[] allCellButtons = cellBtnsParent.GetComponentsInChildren<CellButton>();
        // Reach comes from the unit's current improvement, or the minimum improvement when none is
        // in use. The cast truncates: range 3.7 enables cells 1–3.
        UnitImprovement unitInUse = School.Instance.getCurrentUnitImprovementByEntity(entity);
        int till;
        if(unitInUse != null)
            till = (int) unitInUse.Range;
        else
            till = (int)School.Instance.getMinimunUnitImprovementByEntity(entity).Range;
            
        foreach (CellButton cell in allCellButtons)
        {
            cell.setEnabled(cell.CellNro <= till);
        }
    }
    
    public void OnLineStartDenied(NotificationCenterCS.Notification notification)
    {
        Line line = (Line)notification.sender;
        lineBtns[line.LineNumber - 1].interactable = false;
    }
    
    public void OnLineDenied(NotificationCenterCS.Notification notification)
    {
        Line line = (Line)notification.sender;
        lineBtns[line.LineNumber - 1].interactable = false;
        // A denied line also loses its cell buttons; a start-denied line keeps them.
        getCellButtonsPerLine(line).ForEach(obj => obj.GetComponent<Button>().interactable = false);
    }
    
    /// <summary>
    /// Locks every line and cell button once the game ends.
    /// </summary>
    public void OnGameFinished()
    {
        foreach (Button btn in lineBtns)
        {
            btn.interactable = false;
        }
        
        foreach (CellButton cellBtn in cellsBtns)
        {
            cellBtn.GetComponent<Button>().interactable = false;
        }
    }
}
