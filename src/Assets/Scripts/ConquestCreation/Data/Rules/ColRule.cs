/*
 * Checks the total enemy weight in one grid column against an inclusive minimum and maximum. colNo
 * is 1-based and selects the same cell index in every line. GetWeight sums the weights there,
 * counting empty cells as 0, and the satisfaction, overweight and underweight checks all build on
 * that sum. When the sum is out of range, GetCellsThatBreakConstraint returns the cells with the
 * lowest or highest weight.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

[Serializable]
public class ColRule : IRule, ICloneable
{

    [SerializeField]
    private string name;
    public int minWeight;
    [Range(1, 10)]
    public int colNo = 1;
    public int maxWeight = 10;

    public string Name { get { return name; } set { name = value; } }

    public int GetWeight(List<LevelLayout.LineData> lines)
    {
        List<LevelLayout.CellData> cellsAffected = GetCellsAffectedAsCellData(lines);
        int currentWeight = 0;
        cellsAffected.ForEach(delegate (LevelLayout.CellData cell) {
            currentWeight += cell.Enemy != null ? cell.Enemy.Weight : 0;
        });
        return currentWeight;
    }

    public int GetOverweight(List<LevelLayout.LineData> lines)
    {
        // Amount above maxWeight, never negative, e.g. a weight of 14 with maxWeight 10 gives 4,
        // and a weight of 8 gives 0.
        return Mathf.Clamp(GetWeight(lines) - maxWeight, 0, int.MaxValue);
    }

    public int GetUnderweight(List<LevelLayout.LineData> lines)
    {
        // Mirrors GetOverweight for the minimum, e.g. minWeight 5 with a weight of 3 gives 2.
        return Mathf.Clamp(minWeight - GetWeight(lines), 0, int.MaxValue);
    }

    public bool IsSatisfied (List<LevelLayout.LineData> lines)
    {
        int weight = GetWeight(lines);
        return (weight >= minWeight && weight <= maxWeight);
    }

    public bool IsSatisfied (List<LevelLayout.LineData> lines, bool checkMinimum)
    {
        // With checkMinimum false only the maximum is enforced.
        if(checkMinimum) return IsSatisfied(lines);
        int weight = GetWeight(lines);
        return weight <= maxWeight;
    }

    public bool IsCompletelyAssigned(List<LevelLayout.LineData> lines, List<Cell> cellsToEdit, List<Cell> cellsAssigned)
    {
        // Returns false as soon as a cell of this column is in cellsToEdit but not yet in
        // cellsAssigned; cells outside cellsToEdit are ignored.
        List<Cell> affectedCells = GetCellsAffected(lines);
        for (int i = 0, affectedCellsCount = affectedCells.Count; i < affectedCellsCount; i++)
        {
            Cell cell = affectedCells[i];
            if(!cellsAssigned.Contains(cell) && cellsToEdit.Contains(cell))
            {
                return false;
            }
        }
        return true;
    }

    public List<LevelLayout.CellData> GetCellsAffectedAsCellData(List<LevelLayout.LineData> lines)
    {
        List<LevelLayout.CellData> cells = new List<LevelLayout.CellData>(lines.Count);
        lines.ForEach(delegate (LevelLayout.LineData line) {
            cells.Add(line.Cells[colNo - 1]);
        });
        return cells;
    }

    public List<Cell> GetCellsAffected(List<LevelLayout.LineData> lines)
    {
        List<Cell> cells = new List<Cell>(lines.Count);
        lines.ForEach(delegate (LevelLayout.LineData line)
        {
            // Numbers are shifted to 0-based here, while GetCellsAffectedAsCellData uses colNo as
            // a 1-based position into each line's Cells.
            cells.Add(new Cell(line.Number-1, colNo-1));
        });
        return cells;
    }

    public List<LevelLayout.CellData> GetCellsThatBreakConstraint(List<LevelLayout.LineData> lines) // Returns a 0 length list if all constraints are satisfied
    {
        List<LevelLayout.CellData> worstCells = new List<LevelLayout.CellData>();
        int weight = GetWeight(lines);
        // Under the minimum, collects every cell tied for the lowest weight, e.g. weights 0, 3, 0
        // with minWeight 5 return both empty cells.
        if (weight < minWeight)
        {
            int minWeightSoFar = int.MaxValue;
            GetCellsAffectedAsCellData(lines).ForEach(delegate (LevelLayout.CellData cell)
            {
                if ((cell.Enemy != null ? cell.Enemy.Weight : 0) <= minWeightSoFar)
                {
                    if ((cell.Enemy != null?cell.Enemy.Weight:0) < minWeightSoFar)
                    {
                        worstCells.Clear();
                        minWeightSoFar = cell.Enemy != null ? cell.Enemy.Weight : 0;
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
        else if (weight > maxWeight)
        {
            // Over the maximum, collects every cell tied for the highest weight, e.g. weights 6,
            // 6, 2 with maxWeight 10 return both cells weighing 6.
            int maxWeightSoFar = 0;
            GetCellsAffectedAsCellData(lines).ForEach(delegate (LevelLayout.CellData cell)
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
                    {
                        worstCells.Add(cell);
                    }
                }
            });
            return worstCells;
        }
        else
        {
            // Within range the list stays empty and a warning is logged.
            Debug.LogWarning("No constraints were broken");
        }

        return worstCells;
    }

    public object Clone()
    {
        // Copies the name, column and both bounds into a new rule.
        return new ColRule()
        {
            name = name,
            colNo = colNo,
            minWeight = minWeight,
            maxWeight = maxWeight,
        };
    }
}
