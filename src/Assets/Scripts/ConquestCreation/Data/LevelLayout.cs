/*
 * Stores a level's grid as a Unity asset. The grid is a list of lines of cells, and each cell
 * records its enemy, target and kill-order settings, waiting time, attack pattern, dropped unit
 * and floor type. It also holds the enemies that span several lines and the tiles the level may
 * use. Initialize builds the default grid of 5 lines with 10 cells each, numbered from 1. CopyFrom
 * replaces this layout's lines with new line and cell objects made by the nested Clone methods.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LevelLayout : ScriptableObject
{

    [Serializable]
    public class CellData : ICloneable
    {

        [SerializeField]
        private int lineNumber;
        [SerializeField]
        private int cellNumber;
        [SerializeField]
        private Entity enemy;
        [SerializeField]
        private bool isTarget;
        [SerializeField]
        private int killOrder = -1;
        [SerializeField]
        private float waitingTime;
        [SerializeField]
        private AttackPatern attackPatern;
        [SerializeField]
        private UnitDetail zombieDropped;
        [SerializeField]
        private TileType floorType;

        public CellData(int number, int lineNumber)
        {
            cellNumber = number;
            this.lineNumber = lineNumber;
        }

        public int LineNumber { get { return lineNumber; } set { lineNumber = value; } }

        public int Number { get { return cellNumber; } set { cellNumber = value; } }

        public Entity Enemy { get { return enemy; } set { enemy = value; } }

        public bool IsTarget { get { return isTarget; } set { isTarget = value; } }

        public int KillOrder { get { return killOrder; } set { killOrder = value; } }

        public float WaitingTime { get { return waitingTime; } set { waitingTime = value; } }

        public AttackPatern AttackPatern { get { return attackPatern; } set { attackPatern = value; } }

        public UnitDetail ZombieDropped { get { return zombieDropped; } set { zombieDropped = value; } }

        public TileType FloorType { get { return floorType; } set { floorType = value; } }

        public object Clone()
        {
            // Builds a new cell and assigns each field directly; the enemy, attack pattern and
            // dropped unit values are not cloned themselves.
            CellData clone = new CellData(cellNumber, lineNumber);
            clone.enemy = enemy;
            clone.isTarget = isTarget;
            clone.killOrder = killOrder;
            clone.floorType = floorType;
            clone.waitingTime = waitingTime;
            clone.attackPatern = attackPatern;
            clone.zombieDropped = zombieDropped;
            clone.floorType = floorType;
            return clone;
        }
    }

    [Serializable]
    public class LineData : ICloneable
    {
        [SerializeField]
        private int lineNumber;
        [SerializeField]
        private List<CellData> cells;
        [SerializeField]
        private Vector2 firstCellOffset = new Vector2(-5.5f, 0);

		 /// <summary>
		 /// Leaves cells null, so a caller such as Clone must assign the list before Cells is used.
		 /// </summary>
		 public LineData(int number)
        {
            lineNumber = number;
        }
        public LineData(int number, int amountCells)
        {
			lineNumber = number;
            // Cell numbers start at 1 and each cell records this line's number, e.g. amountCells
            // 10 gives cells 1 to 10.
            cells = new List<CellData>(amountCells);
            for (int i = 0; i < amountCells; i++)
            {
                cells.Add(new CellData(i + 1, lineNumber));
            }
        }

        public int Number { get { return lineNumber; } set { lineNumber = value; } }

        public List<CellData> Cells { get { return cells; } }

        /// <summary>
        /// The getter scales x by the camera ratio while the setter stores the value as given, so a
        /// set followed by a get returns a different x unless the ratio is 1.
        /// </summary>
        public Vector2 FirstCellOffset { get { return new Vector2(firstCellOffset.x * CameraUtil.RatioProportionToRefRatio(), firstCellOffset.y); } set { firstCellOffset = value; } }

        public object Clone()
        {
            LineData newLine = new LineData(this.lineNumber);
            // Copies the raw field rather than the property, so the camera scaling is not applied
            // twice.
            newLine.firstCellOffset = firstCellOffset;
            // The copy gets its own list of cloned cells, so setting values on the copy's cells
            // leaves this line's cells unchanged.
            newLine.cells = new List<CellData>(this.Cells.Count);
            this.Cells.ForEach(delegate (CellData cellData) {
                newLine.Cells.Add((CellData)cellData.Clone());
            });
            return newLine;
        }
		
    }

    [SerializeField]
    private List<LineData> lines;

    [Serializable]
    public class MultiLineEnemy
    {
        [SerializeField]
        private EntityComposite enemy;
        /// <summary>
        /// Unlike the LineData offset, this one is returned without camera scaling.
        /// </summary>
        [SerializeField]
        private Vector2 firstCellOffset = new Vector2(-5.5f, 0);
        [SerializeField]
        private bool isTarget;
        [SerializeField]
        private int lineNumber;
        [SerializeField]
        private int cellNumber;

        public EntityComposite Enemy { get { return enemy; } set { enemy = value; } }

        public bool IsTarget { get { return isTarget; } set { isTarget = value; } }

        public Vector2 FirstCellOffset { get { return firstCellOffset; } set { firstCellOffset = value; } }

        public int LineNumber { get { return lineNumber; } set { lineNumber = value; } }

        public int CellNumber { get { return cellNumber; } set { cellNumber = value; } }

    }

    public List<LineData> Lines { get { return lines; } }
    [SerializeField]
    private List<MultiLineEnemy> enemiesMultiLine;

    public List<MultiLineEnemy> EnemiesMultiLine { get { return enemiesMultiLine; } }

    [SerializeField]
    private List<TileData> possibleTiles;

    public List<TileData> PossibleTiles { get { return possibleTiles; } }

    public void Initialize()
    {
        // Replaces any existing lines with 5 lines numbered 1 to 5, each holding 10 cells.
        lines = new List<LineData>(5);

        for (int lineNo = 0; lineNo < 5; lineNo++)
        {
            LineData lineData = new LineData(lineNo + 1, 10);
            lines.Add(lineData);
        }
    }

    public void CopyFrom(LevelLayout otherLevelLayout)
    {
        // Only the lines are replaced; multi-line enemies and possible tiles keep their current
        // values. The lines list must already exist, e.g. from Initialize or deserialization, or
        // Clear throws.
        lines.Clear();
        otherLevelLayout.lines.ForEach(delegate (LineData line) {
            lines.Add((LineData)line.Clone());
        });
    }
}
