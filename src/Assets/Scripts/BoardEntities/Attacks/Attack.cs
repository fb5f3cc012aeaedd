/*
 * Unity component that holds an attack's inspector-tuned settings and works out which board cells
 * the attack covers. SetCellsInRange clears a caller-owned list and refills it with cells looked
 * up through Line.getLineByNumber and getCellByNumber. It covers either a stretch of the current
 * line or square rings around the current cell, and AddCellInRange drops null lookups.
 * AddStatusAmount fills a fractional meter kept in statusAmount and reports when it passes 1.
 * OnDrawGizmos draws the attack reach in the scene view.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class Attack : MonoBehaviour
{

    [SerializeField]
    private bool attackEnabled = true;
    [SerializeField]
    private int damage;
    [SerializeField]
    private float hitRate;
    [SerializeField]
    private float viewRange;
    [SerializeField]
    private float attackRange;
    [SerializeField]
    private bool constantAttack;
    [SerializeField]
    private bool singleLineRange;
    [SerializeField]
    private bool singleSubLineRange = true;
    [SerializeField]
    private bool checkRangeBothSides;
    [SerializeField]
    private bool checkRangeBothSidesAttack;
    [SerializeField]
    private int limitRangeOnSides = 1;
    [SerializeField]
    private bool singleEnemy = true;
    [SerializeField]
    private bool friendlyFire;
    [SerializeField]
    private bool hasCounterAttack;
    [SerializeField]
    private bool isThrowable;
    [SerializeField]
    private bool explodeOnAttack;
    [SerializeField]
    private bool attackOnDying;
    [SerializeField]
    private bool smashOnAttack;
    [SerializeField]
    private AttackType type;
    [SerializeField]
    private Element element = Element.NEUTRAL;
    [SerializeField]
    private int attacksLeft = -1;
    [SerializeField]
    private Color GizmoColor = Color.red;
    [SerializeField]
    [FMODUnity.EventRef]
    private string attackEvent;

    [SerializeField]
    private float animclipAttacksPerSecond;

    [SerializeField]
    private float screenShakePower;

    /// <summary>
    /// Starts full, so the first AddStatusAmount call returns true and resets the meter to 0.
    /// </summary>
    private float statusAmount = 1f;

    public string AttackEvent { get { return attackEvent; } }

    public bool AttackEnabled { get { return attackEnabled; } set { attackEnabled = value; } }
    public int Damage { get { return damage; } set { damage = value; } }
    public float HitRate { get { return hitRate; } set { hitRate = value; } }
    public float ViewRange { get { return viewRange; } set { viewRange = value; } }
    public float AttackRange { get { return attackRange; } set { attackRange = value; } }
    public bool ConstantAttack { get { return constantAttack; } set { constantAttack = value; } }
    public bool SingleLineRange { get { return singleLineRange; } set { singleLineRange = value; } }
    public bool SingleSubLineRange { get { return singleSubLineRange; } set { singleSubLineRange = value; } }
    public bool CheckRangeBothSides { get { return checkRangeBothSides; } set { checkRangeBothSides = value; } }
    public bool CheckRangeBothSidesAttack { get { return checkRangeBothSidesAttack; } set { checkRangeBothSidesAttack = value; } }
    public int LimitRangeOnSides { get { return limitRangeOnSides; } set { limitRangeOnSides = value; } }
    public bool SingleEnemy { get { return singleEnemy; } set { singleEnemy = value; } }
    public bool FriendlyFire { get { return friendlyFire; } set { friendlyFire = value; } }
    public bool HasCounterAttack { get { return hasCounterAttack; } set { hasCounterAttack = value; } }
    public bool IsThrowable { get { return isThrowable; } set { isThrowable = value; } }
    public bool ExplodeOnAttack { get { return explodeOnAttack; } set { explodeOnAttack = value; } }
    public bool SmashOnAttack { get { return smashOnAttack; } set { smashOnAttack = value; } }
    public bool AttackOnDying { get { return attackOnDying; } set { attackOnDying = value; } }
    public float ScreenShakePower { get { return screenShakePower; } set { screenShakePower = value; } }
    public AttackType Type { get { return type; } set { type = value; } }
    public Element Element { get { return element; } set { element = value; } }
    public int AttacksLeft { get { return attacksLeft; } set { attacksLeft = value; } }
    public float AnimclipAttacksPerSecond { 
        get {
                return animclipAttacksPerSecond;
        } 
        set
        {
            animclipAttacksPerSecond = value;
        }
    }
    public float StatusAmount { get { return statusAmount; } set { statusAmount = value; } }

        //function: in the editor, display the effect region of the attack (in scene)
    protected virtual void OnDrawGizmos()
    {
        Gizmos.color = GizmoColor;
        Gizmos.DrawLine(transform.position, transform.position + (Vector3.right * -1 * AttackRange));
        if (CheckRangeBothSides)
        {
            Gizmos.DrawLine(transform.position, transform.position + (Vector3.right * 1 * AttackRange));
        }
    }

    /// <summary>
    /// Adds to a meter that fires (returns true) once it passes 1, carrying the overflow; for
    /// example 0.6 then 0.6 gives 1.2, which becomes 0.2 and returns true.
    /// </summary>
    public bool AddStatusAmount(float statusAmountToAdd)
    {
        // Reached when the meter sits at 1 or more, as it does initially or after landing exactly
        // on 1; it resets to 0 and fires without adding statusAmountToAdd.
        if (statusAmount >= 1f)
        {
            statusAmount = 0f;
            return true;
        }
        statusAmount += statusAmountToAdd;

        // Strict comparison: landing exactly on 1.0 returns false here, and the next call fires
        // through the branch above.
        if (statusAmount > 1f)
        {
            statusAmount--;
            return true;
        }
        return false;
    }
    
    /* GET_CELLS_IN_RANGE
     * set a list of cells that are under the attack range
     * parameter:
     *    cellsInRangeList: list that is cleared and filled with the cells in range
     *    currentCell :where the attack is launched
     *    isGoingRight : the attack direction
     *    ofAttack : use the attack range instead of the view range, default: false
     */
    public virtual void SetCellsInRange(List<Cell> cellsInRangeList, Cell currentCell, bool isGoingRight, bool ofAttack = false)
    {
        cellsInRangeList.Clear();
        // The cast truncates, so a range of 2.9 acts as 2; with range 0 the result holds only the
        // current cell.
        int range = (int)(ofAttack ? AttackRange : ViewRange);
        // A negative range leaves the list empty, without even the current cell.
        if (range < 0)
            return;

        // The current cell is always the first entry of a non-empty result.
        AddCellInRange(currentCell, cellsInRangeList);
        // View checks use CheckRangeBothSides and attack checks use CheckRangeBothSidesAttack, so
        // the two can differ.
        bool bothSides = (!ofAttack && CheckRangeBothSides) || (ofAttack && CheckRangeBothSidesAttack);
        Cell cell;   
        if (SingleLineRange)
        {
            Line line = Line.getLineByNumber(currentCell.lineNro);
            for (int i = 1; i <= range; i++)
            {
                if (bothSides) //If this attacks two directions over the line
                {
                    cell = line.getCellByNumber(currentCell.cellNro + i);
                    AddCellInRange(cell, cellsInRangeList);
                    cell = line.getCellByNumber(currentCell.cellNro - i);
                    AddCellInRange(cell, cellsInRangeList);
                }
                else //normal guns (over one line only in specific direction)
                {
                    // Example: from cellNro 5, going left with range 2, this adds cells 4 then 3.
                    cell = line.getCellByNumber(currentCell.cellNro + (isGoingRight ? 1 : (-1)) * i);
                    AddCellInRange(cell, cellsInRangeList);
                }
            }
        }
        else //If this can attack over two lines 
        {
            Line line = null;
            int distAcross = 0; //how far the attack range to current cell.cellNro
            int distUpDown = 0; //how far the attack range to current cell.lineNro

            int sub = 0;
            // Ring i walks the border of a square of side 2i+1 centred on the current cell: top
            // row, then both side columns, then bottom row.
            for (int i = 1; i <= range; i++)
            {
                sub = i * 2 + 1; //the lenth after/before line(s) that attack can reach everyposition on the line +1
                // For i = 1 this walks 8 border cells; for i = 2 it walks 16.
                int length = i * 8;  //the total lenth of each attack indication square (not exactly a square)
                for (int j = 0; j < length; j++) //loop the whole attack indication square
                {
                    if (j < sub) //the "start" of the attack 
                    {
                        // The top row sits i lines away, and across runs from -i to +i over its
                        // 2i+1 steps.
                        distUpDown = -i; //Distance of up or down (lines)
                        if (j == 0)
                        {
                            // The row's line is fetched once; rows farther than LimitRangeOnSides
                            // give null, so every cell in them is skipped below.
                            line = (i > LimitRangeOnSides ? null : Line.getLineByNumber(currentCell.lineNro + distUpDown));
                        }
                        distAcross = j - i;
                    }
                    else if (j < length - sub) //the "middle" of the attack
                    {
                        // The middle section has 4i-2 steps taken in pairs, and the integer
                        // division gives both steps of a pair the same row, running from -i+1 to
                        // i-1. Because sub is odd, each pair starts on an odd j, where the line is
                        // refreshed. For i = 1, j = 3 and 4 both hit row 0, at across -1 and +1.
                        distUpDown = (-i) + (j - sub) / 2 + 1;

                        if (j % 2 == 1)
                        {
                            line = (Mathf.Abs(distUpDown) > LimitRangeOnSides ? null : Line.getLineByNumber(currentCell.lineNro + distUpDown));
                        }

                        distAcross = ((j % 2 > 0 ? (-1) : 1) * i);
                    }
                    else //the "end" of the attack
                    {
                        // The bottom row mirrors the top one, i lines away on the other side, with
                        // across again running from -i to +i.
                        distUpDown = i;
                        if (j == length - sub)
                        {
                            line = (i > LimitRangeOnSides ? null : Line.getLineByNumber(currentCell.lineNro + distUpDown));
                        }
                        distAcross = j - (length - sub) - i;
                    }

                    // In one-direction mode only strictly positive offsets (going right) or
                    // strictly negative ones (going left) are kept, so cells in the same column on
                    // other lines are dropped.
                    if (line == null || (!bothSides && ((isGoingRight && distAcross <= 0) || (!isGoingRight && distAcross >= 0))))
                    {
                        continue;
                    }
                    cell = line.getCellByNumber(currentCell.cellNro + distAcross);
                    AddCellInRange(cell, cellsInRangeList);
                }
            }
        }
    }

    protected void AddCellInRange(Cell cell, List<Cell> cellsInRange)
    {
        if (cell != null)
        {
            cellsInRange.Add(cell);
        }
    }
}
