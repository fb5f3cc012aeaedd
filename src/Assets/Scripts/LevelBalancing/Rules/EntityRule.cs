using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

/// <summary>
/// Rule over a fixed set of grid cells: the listed enemies in those cells must have a total weight
/// within [minWeight, maxWeight], and each listed entity's count must stay within its own
/// [minAmount, maxAmount], both ranges inclusive.
/// </summary>
[Serializable]
public class EntityRule : IRule, ICloneable
{
    [SerializeField]
    private string name;
    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
        }
    }

    /// <summary>
    /// Ties one entity to the inclusive range of how many of the rule's cells may hold it, as
    /// checked by IsSatisfied and GetCellsThatBreakConstraint.
    /// </summary>
    [Serializable]
    public class EntityRuleConstraint : ICloneable
    {

        public Entity entity;
        public int minAmount;
        public int maxAmount;
        public AttackPatern attackPatern;

        public EntityRuleConstraint() { }

        public EntityRuleConstraint(Entity entity, int minAmount, int maxAmount)
        {
            this.entity = entity;
            this.minAmount = minAmount;
            this.maxAmount = maxAmount;
        }

        /// <summary>
        /// attackPatern is set after construction because the three-argument constructor does not
        /// take it; entity is assigned, not cloned.
        /// </summary>
        public object Clone()
        {
            var newConstraint = new EntityRuleConstraint(entity, minAmount, maxAmount);
            newConstraint.attackPatern = attackPatern;
            return newConstraint;
        }
    }

    /// <summary>
    /// Only enemies whose entity appears here count toward weight and amounts; enemies of any other
    /// entity in the rule's cells are ignored by GetWeight and IsSatisfied.
    /// </summary>
    public List<EntityRuleConstraint> possibleEntities;
    /// <summary>
    /// Each Cell's lineNro and cellNro index into the lines list and that line's Cells, so every
    /// entry must be in range for any lines passed in.
    /// </summary>
    public List<Cell> cellsUsed;
    public int minWeight;
    public int maxWeight;
    private int tempTargetWeight;
    public int TempTargetWeight { get { return tempTargetWeight; } set { tempTargetWeight = value; } }

    /// <summary>
    /// Caches keyed by reference identity of the lines list: passing the same list instance again
    /// returns the earlier result, so edits to cellsUsed must go through SetCellOn or RemoveCell,
    /// which null these keys.
    /// </summary>
    private List<LevelLayout.LineData> lastLines;
    private List<LevelLayout.CellData> lastCellsAffectedAsCellData;

    private List<LevelLayout.LineData> lastLinesForCellsAffected;
    private List<Cell> lastCellsAffected;
    /// <summary>
    /// Reused buffer: GetCellsThatBreakConstraint clears and returns this same instance on its
    /// weight-based paths, so a caller holding it sees it change on the next call.
    /// </summary>
    private List<LevelLayout.CellData> worstCells = new List<LevelLayout.CellData>();

    /// <summary>
    /// Per-instance counts written by UpdateEntitiesAmount and read straight after by IsSatisfied;
    /// created lazily on first use.
    /// </summary>
    private Dictionary<Entity, int> entitiesAmount;
    /// <summary>
    /// Sums Weight over the rule's cells whose enemy is a listed entity; e.g. listed enemies of
    /// weight 3 and 5 plus an unlisted one of weight 4 give 8.
    /// </summary>
    public int GetWeight(List<LevelLayout.LineData> lines)
    {
        List<LevelLayout.CellData> cells = GetCellsAffectedAsCellData(lines);
        var currentWeight = 0;

        cells.ForEach(cell =>
        {
            if (cell.Enemy != null && possibleEntities.Exists(ruleConstraint => ruleConstraint.entity == cell.Enemy))
            {
                currentWeight += cell.Enemy.Weight;
            }
        });

        return currentWeight;
    }

    /// <summary>
    /// Amount above maxWeight, never negative; weight 12 with maxWeight 10 gives 2, weight 8 gives
    /// 0.
    /// </summary>
    public int GetOverweight(List<LevelLayout.LineData> lines)
    {
        return Mathf.Clamp(GetWeight(lines) - maxWeight, 0, int.MaxValue);
    }

    /// <summary>
    /// Amount below minWeight, never negative; weight 4 with minWeight 6 gives 2.
    /// </summary>
    public int GetUnderweight(List<LevelLayout.LineData> lines)
    {
        return Mathf.Clamp(minWeight - GetWeight(lines), 0, int.MaxValue);
    }

    public bool IsSatisfied(List<LevelLayout.LineData> lines)
    {
        var currentWeight = 0;
        var numPossibleEntities = possibleEntities.Count;
        // Must run before the loop because it resets and refills the shared entitiesAmount that
        // the loop reads.
        UpdateEntitiesAmount(lines, out currentWeight);

        if (currentWeight < minWeight || currentWeight > maxWeight)
        {
            return false;
        }

        EntityRuleConstraint entityConstraint;
        int currentEntityAmount;
        for (var i = 0; i < numPossibleEntities; ++i)
        {
            entityConstraint = possibleEntities[i];

            // The key exists because UpdateEntitiesAmount sets an entry for every listed entity.
            currentEntityAmount = entitiesAmount[entityConstraint.entity];
            if (currentEntityAmount < entityConstraint.minAmount || currentEntityAmount > entityConstraint.maxAmount)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// With checkMinimum false only the upper bounds are tested, so a state that is still short of
    /// minWeight or of a minAmount passes.
    /// </summary>
    public bool IsSatisfied(List<LevelLayout.LineData> lines, bool checkMinimum)
    {
        if (checkMinimum)
        {
            return IsSatisfied(lines);
        }

        var currentWeight = 0;
        var numPossibleEntities = possibleEntities.Count;
        UpdateEntitiesAmount(lines, out currentWeight);

        if (currentWeight > maxWeight)
        {
            return false;
        }

        EntityRuleConstraint entityConstraint;
        int currentEntityAmount;
        for (var i = 0; i < numPossibleEntities; ++i)
        {
            entityConstraint = possibleEntities[i];

            currentEntityAmount = entitiesAmount[entityConstraint.entity];
            if (currentEntityAmount > entityConstraint.maxAmount)
            {
                return false;
            }
        }

        return true;
    }


    /// <summary>
    /// Zeroes the count of every listed entity, then counts and weighs matching enemies in one pass
    /// over the rule's cells. On the first call Add throws if possibleEntities lists the same
    /// entity twice; later calls use the indexer instead.
    /// </summary>
    private void UpdateEntitiesAmount(List<LevelLayout.LineData> lines, out int currentWeightOut)
    {
        List<LevelLayout.CellData> cells = GetCellsAffectedAsCellData(lines);
        int numPossibleEntities = possibleEntities.Count;

        var currentWeight = 0;
        if (entitiesAmount == null)
        {
            entitiesAmount = new Dictionary<Entity, int>(numPossibleEntities);
            possibleEntities.ForEach(obj => { entitiesAmount.Add(obj.entity, 0); });
        }
        else
        {
            possibleEntities.ForEach(obj => { entitiesAmount[obj.entity] = 0; });
        }

        cells.ForEach(cell =>
        {
            if (cell.Enemy != null &&
                possibleEntities.Exists(constraint => constraint.entity == cell.Enemy))
            {
                currentWeight += cell.Enemy.Weight;
                // The Exists check above guarantees this key was added.
                entitiesAmount[cell.Enemy]++;
            }
        });

        currentWeightOut = currentWeight;

    }

    /// <summary>
    /// Returns false as soon as a rule cell is in cellsToEdit but not yet in cellsAssigned; rule
    /// cells outside cellsToEdit never block completion. Both Contains calls are linear scans.
    /// </summary>
    public bool IsCompletelyAssigned(List<LevelLayout.LineData> lines, List<Cell> cellsToEdit, List<Cell> cellsAssigned)
    {
        List<Cell> cellsAffected = GetCellsAffected(lines);
        int numCellsAffected = cellsAffected.Count;
        Cell cell;
        for (var i = 0; i < numCellsAffected; ++i)
        {
            cell = cellsAffected[i];
            if (!cellsAssigned.Contains(cell) && cellsToEdit.Contains(cell))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Maps each entry of cellsUsed, in order, to lines[lineNro].Cells[cellNro]; an out-of-range
    /// index throws.
    /// </summary>
    public List<LevelLayout.CellData> GetCellsAffectedAsCellData(List<LevelLayout.LineData> lines)
    {
        if (lastLines == lines)
        {
            return lastCellsAffectedAsCellData;
        }
        lastLines = lines;

        var cells = new List<LevelLayout.CellData>(cellsUsed.Count);
        cellsUsed.ForEach(cell => cells.Add(lines[cell.lineNro].Cells[cell.cellNro]));

        lastCellsAffectedAsCellData = cells;
        return cells;
    }

    /// <summary>
    /// Returns a copy of cellsUsed, so changing the result leaves the rule untouched; lines is used
    /// only as the cache key.
    /// </summary>
    public List<Cell> GetCellsAffected(List<LevelLayout.LineData> lines)
    {
        if (lastLinesForCellsAffected == lines)
        {
            return lastCellsAffected;
        }
        lastLinesForCellsAffected = lines;
        lastCellsAffected = new List<Cell>(cellsUsed);
        return lastCellsAffected;
    }

    /// <summary>
    /// Picks the cells to change, in this priority: the cells of the first listed entity whose
    /// count is out of range, else the lightest cells when underweight, else the heaviest when
    /// overweight, else an empty list with a warning.
    /// </summary>
    public List<LevelLayout.CellData> GetCellsThatBreakConstraint(List<LevelLayout.LineData> lines)
    {
        worstCells.Clear();
        var cells = GetCellsAffectedAsCellData(lines);
        var currentWeight = 0;
        int numPossibleEntities = possibleEntities.Count;
        // Local dictionary that shadows the field, so this leaves the counts used by IsSatisfied
        // unchanged.
        var entitiesAmount = new Dictionary<Entity, int>(numPossibleEntities);
        possibleEntities.ForEach(obj => { entitiesAmount.Add(obj.entity, 0); });

        cells.ForEach(cell =>
        {
            if (cell.Enemy != null && entitiesAmount.ContainsKey(cell.Enemy))
            {
                currentWeight += cell.Enemy.Weight;
                entitiesAmount[cell.Enemy]++;
            }
        });

        EntityRuleConstraint entityConstraint;
        for (var i = 0; i < numPossibleEntities; ++i)
        {
            entityConstraint = possibleEntities[i];
            var currentEntityAmount = entitiesAmount[entityConstraint.entity];
            if (currentEntityAmount < entityConstraint.minAmount || currentEntityAmount > entityConstraint.maxAmount)
            {
                // mark all entities with this entity to be replaced
                var cellsReplace = cells.FindAll(cellWithRuleBreakingEntity => cellWithRuleBreakingEntity.Enemy == entityConstraint.entity);
                // This is a new list from FindAll, not worstCells; e.g. maxAmount 1 with three
                // cells holding that entity returns all three.
                return cellsReplace;
            }
        }

        // Find and return lowest weight enemy
        if (currentWeight < minWeight)
        {
            // Empty cells count as weight 0 and all cells are scanned, listed or not; equal
            // weights accumulate and a strictly lower one restarts the list, e.g. weights 2, 0, 0
            // yield both empty cells.
            int minWeightSoFar = int.MaxValue;
            List<LevelLayout.CellData> cellDatas = GetCellsAffectedAsCellData(lines);

            cellDatas.ForEach(cell =>
            {
                var cellWeight = (cell.Enemy != null) ? cell.Enemy.Weight : 0;
                if (cellWeight <= minWeightSoFar)
                {
                    if (cellWeight < minWeightSoFar)
                    {
                        worstCells.Clear();
                        minWeightSoFar = (cell.Enemy != null) ? cell.Enemy.Weight : 0;
                        worstCells.Add(cell);
                    }
                    else
                    {
                        worstCells.Add(cell);
                    }
                }
            });

            return worstCells;
        }

        // Find and return highest weight enemy
        if (currentWeight > maxWeight)
        {
            // Starting at 0 lets empty cells collect until a heavier cell clears them, so with no
            // enemies at all every cell is returned.
            int maxWeightSoFar = 0;
            List<LevelLayout.CellData> cellDatas = GetCellsAffectedAsCellData(lines);

            cellDatas.ForEach(cell =>
            {
                var cellWeight = (cell.Enemy != null) ? cell.Enemy.Weight : 0;
                if (cellWeight >= maxWeightSoFar)
                {
                    if (cellWeight > maxWeightSoFar)
                    {
                        worstCells.Clear();
                        // Enemy is non-null here: cellWeight exceeds a value of at least 0, and an
                        // empty cell yields 0.
                        maxWeightSoFar = cell.Enemy.Weight;
                        worstCells.Add(cell);
                    }
                    else
                    {
                        worstCells.Add(cell);
                    }
                }
            });

            return worstCells;
        }

        // Reached only when every count and both weight bounds hold; worstCells was cleared at the
        // start, so it is empty.
        Debug.LogWarning("No constraints were broken");
        return worstCells;
    }

    /// <summary>
    /// Builds a fresh dictionary on each call, keyed by every listed entity with zero for those
    /// absent, so the caller owns it.
    /// </summary>
    public Dictionary<Entity, int> GetEntitiesAmount(List<LevelLayout.LineData> lines)
    {
        var cells = GetCellsAffectedAsCellData(lines);
        int numPossibleEntities = possibleEntities.Count;
        var entitiesAmount = new Dictionary<Entity, int>(numPossibleEntities);
        possibleEntities.ForEach(obj => { entitiesAmount.Add(obj.entity, 0); });

        cells.ForEach(cell =>
        {
            if (cell.Enemy != null && entitiesAmount.ContainsKey(cell.Enemy))
            {
                entitiesAmount[cell.Enemy]++;
            }
        });

        return entitiesAmount;
    }

    /// <summary>
    /// Net imbalance is overweight minus underweight, positive when too heavy and negative when too
    /// light. A listed enemy is kept when amount ≤ minAmount and amount ≤ maxAmount, e.g. min 2,
    /// max 4, amount 2; otherwise the candidates are other listed entities whose count plus one
    /// fits their range.
    /// </summary>
    public Entity GetBestPossibleEntityForCell(List<LevelLayout.LineData> lines, LevelLayout.CellData cell)
    {
        var overweight = GetOverweight(lines);
        overweight -= GetUnderweight(lines);
        var cellWeight = (cell.Enemy != null) ? cell.Enemy.Weight : 0;
        var entitiesAmount = GetEntitiesAmount(lines);
        var bestPossibleEntities = new List<Entity>(possibleEntities.Count);

        if (cell.Enemy != null && entitiesAmount.ContainsKey(cell.Enemy))
        {
            var entityAmount = entitiesAmount[cell.Enemy];
            var entityConstraint = possibleEntities.Find(constraint => constraint.entity == cell.Enemy);
            var tooSatisfied = entityConstraint.minAmount > entityAmount - 1 && entityConstraint.maxAmount > entityAmount - 1;
            if (tooSatisfied)
            {
                return cell.Enemy;
            }
        }

        possibleEntities.ForEach(possibleEntity =>
        {
            var entityAmount = entitiesAmount[possibleEntity.entity];
            if (possibleEntity.entity != cell.Enemy &&
                possibleEntity.minAmount <= entityAmount + 1 &&
                possibleEntity.maxAmount >= entityAmount + 1)
            {
                // Add the entity
                bestPossibleEntities.Add(possibleEntity.entity);
            }
        });

        foreach (var entity in bestPossibleEntities)
        {
            // Candidates are tried in possibleEntities order; e.g. net 2, cell weight 3,
            // candidates of weight 2 then 5: the first fails, the second is returned.
            if (overweight > 0 && cellWeight < entity.Weight)
            {
                return entity;
            }

            if (overweight < 0 && cellWeight > entity.Weight)
            {
                return entity;
            }
        }

        // Also reached with a net of 0 or no fitting candidate, and returns null when the cell is
        // empty.
        return cell.Enemy;
    }

    public void SetCellOn(Cell cell, bool on)
    {
        // Clears both cache keys before the change so the next Get call rebuilds from cellsUsed.
        lastLines = lastLinesForCellsAffected = null;
        if (HasCell(cell))
        {
            if (!on)
            {
                // List.Remove drops only the first entry equal to the cell.
                cellsUsed.Remove(cell);
            }
        }
        else
        {
            if (on)
            {
                cellsUsed.Add(cell);
            }
        }
    }

    public void SetCellOn(int lineNo, int colNo, bool on)
    {
        lastLines = lastLinesForCellsAffected = null;
        if (HasCell(lineNo, colNo))
        {
            if (!on)
            {
                RemoveCell(lineNo, colNo);
            }
        }
        else
        {
            if (on)
            {
                // A new Cell is built from the coordinates, so the list entry is not an object the
                // caller holds.
                cellsUsed.Add(new Cell(lineNo, colNo));
            }
        }
    }

    public bool HasCell(Cell cell)
    {
        // Uses Cell's equality, while the coordinate overload compares lineNro and cellNro
        // directly.
        return cellsUsed.Contains(cell);
    }

    public bool HasCell(int lineNo, int colNo)
    {
        return cellsUsed.Exists(cellUsed => cellUsed.lineNro == lineNo && cellUsed.cellNro == colNo);
    }

    public Cell GetCell(int lineNo, int colNo)
    {
        // List.Find returns the type's default when no entry has these coordinates.
        return cellsUsed.Find(cellUsed => cellUsed.lineNro == lineNo && cellUsed.cellNro == colNo);
    }

    public void RemoveCell(int lineNo, int colNo)
    {
        lastLines = lastLinesForCellsAffected = null;
        // Removes every entry at these coordinates, duplicates included.
        cellsUsed.RemoveAll(cellUsed => cellUsed.lineNro == lineNo && cellUsed.cellNro == colNo);
    }

    public object Clone()
    {
        // Caches, worstCells contents and tempTargetWeight are not copied, so the clone starts
        // with empty caches and tempTargetWeight 0.
        var rule = new EntityRule();
        rule.name = name;
        rule.possibleEntities = ArrayUtils.Clone(possibleEntities);
        rule.cellsUsed = ArrayUtils.Clone(cellsUsed);
        rule.minWeight = minWeight;
        rule.maxWeight = maxWeight;
        return rule;
    }
}
