/*
 * Attack variant whose area is a fixed list of offsets set in the inspector rather than a range
 * shape: each RelativeCells entry's lineNro and cellNro act as line and cell offsets from the
 * current cell.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomCellAttack : Attack
{

    [SerializeField]
    private List<Cell> relativeCells;



    void Start()
    {

    }

    void Update()
    {

    }





    public List<Cell> RelativeCells { get { return relativeCells; } }



    /// <summary>
    /// Ignores ofAttack and both ranges, and the current cell is included only if an offset of
    /// (0,0) is listed.
    /// </summary>
    public override void SetCellsInRange(List<Cell> cellsInRangeList, Cell currentCell, bool isGoingRight, bool ofAttack = false)
    {
        cellsInRangeList.Clear();
        int relativeCellsCount = 0;
        Cell relativeCell;
        Cell cell;
        relativeCellsCount = RelativeCells.Count;
        Line line;

        for (int i = 0; i < relativeCellsCount; i++)
        {
            relativeCell = RelativeCells[i];
            // Offsets whose line lookup fails are skipped.
            line = Line.getLineByNumber(currentCell.lineNro + relativeCell.lineNro);
            if (line == null)
            {
                continue;
            }

            // The cell offset is mirrored when going left, but the line offset is not.
            cell = line.getCellByNumber(currentCell.cellNro + (isGoingRight ? 1 : (-1)) * relativeCell.cellNro);
            if (cell != null)
            {
                AddCellInRange(cell, cellsInRangeList);
            }
        }
    }
}
