/*
 * Weight rule on one line of the layout: it sums the Weight of the enemies in that line's cells
 * and compares the sum with minWeight and maxWeight. It gives LevelGenerator a satisfied check
 * with or without the minimum, how far the line is over or under, whether all its cells in the
 * search set are assigned, and which cells to blame when it fails. lineNo is 1-based and selects
 * the line by its position in the list, not by LineData.Number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LineRule : IRule, System.ICloneable
{
    [SerializeField]
    string name;
    public string Name { get => name; set => name = value; }
    /// <summary>
    /// Range only limits the inspector field; lines[lineNo - 1] throws if the layout has fewer
    /// lines.
    /// </summary>
    [Range(1, 5)]
    public int lineNo = 1;
    public int minWeight = 0;
    public int maxWeight = 10;

    public LineRule() { }

    /// <summary>
    /// Empty cells add 0: enemies of weight 2 and 3 plus one empty cell give 5.
    /// </summary>
    public int GetWeight(List<LevelLayout.LineData> lines)
    {
        List<LevelLayout.CellData> cellsAffected = GetCellsAffectedAsCellData(lines);
        int currentWeight = 0;
        cellsAffected.ForEach(cell => currentWeight += cell.Enemy != null ? cell.Enemy.Weight : 0);

        return currentWeight;
    }
    /// <summary>
    /// Clamped at 0: weight 12 with maxWeight 10 gives 2, and weight 8 gives 0.
    /// </summary>
    public int GetOverweight(List<LevelLayout.LineData> lines)
    {
        return Mathf.Clamp(GetWeight(lines) - maxWeight, 0, Int32.MaxValue);
    }
    /// <summary>
    /// Clamped at 0: minWeight 4 with weight 1 gives 3.
    /// </summary>
    public int GetUnderweight(List<LevelLayout.LineData> lines)
    {
        return Mathf.Clamp(minWeight - GetWeight(lines), 0, Int32.MaxValue);
    }
    public bool IsSatisfied(List<LevelLayout.LineData> lines)
    {
        int currentWeight = GetWeight(lines);
        return currentWeight >= minWeight && currentWeight <= maxWeight;
    }
    /// <summary>
    /// With checkMinimum false, only the maximum is tested, for a line whose cells may still gain
    /// enemies.
    /// </summary>
    public bool IsSatisfied(List<LevelLayout.LineData> lines, bool checkMinimum)
    {
        if (checkMinimum)
            return IsSatisfied(lines);

        int currentWeight = GetWeight(lines);
        return currentWeight <= maxWeight;
    }
    /// <summary>
    /// False as soon as a line cell is still to be edited but is not assigned; cells outside
    /// cellsToEdit count as fixed. The cells compared here are newly built, so Contains matches
    /// them with Cell's own equality.
    /// </summary>
    public bool IsCompletelyAssigned(List<LevelLayout.LineData> lines, List<Cell> cellsToEdit, List<Cell> cellsAssigned)
    {
        List<Cell> cellsAffected = GetCellsAffected(lines);
        int cellsAffectedCount = cellsAffected.Count;
        Cell cell;

        for (int i = 0; i < cellsAffectedCount; i++)
        {
            cell = cellsAffected[i];

            if (!cellsAssigned.Contains(cell) && cellsToEdit.Contains(cell))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the line's own Cells list, not a copy.
    /// </summary>
    public List<LevelLayout.CellData> GetCellsAffectedAsCellData(List<LevelLayout.LineData> lines) 
    {
        return lines[lineNo - 1].Cells;
    }
    public List<Cell> GetCellsAffected(List<LevelLayout.LineData> lines)
    {
        List<Cell> cells = new List<Cell>(lines[lineNo - 1].Cells.Count);
        // Built from lineNo - 1 and Number - 1: lineNo 2 and cell Number 3 give Cell(1, 2).
        lines[lineNo - 1].Cells.ForEach(cellData => cells.Add(new Cell(lineNo - 1, cellData.Number - 1)));
        return cells;
    }

    /// <summary>
    /// Under the minimum, returns every cell tied for the lowest weight; over the maximum, every
    /// cell tied for the highest, with empty cells counting 0. For weights 0, 3 and 3 over the
    /// maximum, the empty cell is added first, then dropped when the first 3 clears the list,
    /// leaving both 3s. A satisfied rule logs a warning and returns an empty list.
    /// </summary>
    public List<LevelLayout.CellData> GetCellsThatBreakConstraint(List<LevelLayout.LineData> lines)
    {
        List<LevelLayout.CellData> worstCells = new List<LevelLayout.CellData>();
        int currentWeight = GetWeight(lines);

        if (currentWeight < minWeight)
        {
            int minWeightSoFar = int.MaxValue;
            List<LevelLayout.CellData> cellsAffected = GetCellsAffectedAsCellData(lines);
            cellsAffected.ForEach(cell =>
            {
                if ((cell.Enemy != null ? cell.Enemy.Weight : 0) <= minWeightSoFar)
                {
                    if ((cell.Enemy != null ? cell.Enemy.Weight : 0) < minWeightSoFar)
                    {
                        worstCells.Clear();
                        minWeightSoFar = cell.Enemy != null ? cell.Enemy.Weight : 0;
                        worstCells.Add(cell);
                    }
                    else
                        worstCells.Add(cell);
                }
            });

            return worstCells;
        }
        else if (currentWeight > maxWeight)
        {
            int maxWeightSoFar = 0;
            List<LevelLayout.CellData> cellsAffected = GetCellsAffectedAsCellData(lines);
            cellsAffected.ForEach(cell =>
            {
                if ((cell.Enemy != null ? cell.Enemy.Weight : 0) >= maxWeightSoFar)
                {
                    if ((cell.Enemy != null ? cell.Enemy.Weight : 0) > maxWeightSoFar)
                    {
                        worstCells.Clear();
                        maxWeightSoFar = cell.Enemy.Weight;
                        worstCells.Add(cell);
                    }
                    else
                        worstCells.Add(cell);
                }
            });

            return worstCells;
        }

        Debug.LogWarning("No constraints were broken");
        return worstCells;
    }

    /// <summary>
    /// Copies the four fields into a new rule, so edits to the clone do not reach the original.
    /// </summary>
    public object Clone()
    {
        return new LineRule() { name = this.name, lineNo = this.lineNo, minWeight = this.minWeight, maxWeight = this.maxWeight };
    }
}
