/*
 * Identifies one board square by its line and cell number and keeps the entities standing on it.
 * Equality, hashing and ordering use only those two numbers, so separate Cell objects with the
 * same coordinates count as the same square. Neighbours, the floor tile and level-layout data are
 * each looked up on first use and then cached.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class Cell : IComparable, ICloneable
{

    public int lineNro;
    public int cellNro;

    [NonSerialized]
    private List<Cell> neighbours;
    private FloorTile relatedTile;
    private List<Entity> entities = new List<Entity>();
    private List<LevelLayout.LineData> lastLines;
    private LevelLayout.CellData lastCellData;
    private static Vector2 cellSize = new Vector2(1.4f, 1.4f);



    public Cell(int lineNro, int cellNro)
    {
        this.lineNro = lineNro;
        this.cellNro = cellNro;
    }

    public Cell(int lineNro, int cellNro, Entity entity) : this(lineNro, cellNro)
    {
        Entities.Add(entity);
    }

    public Cell(int lineNro, int cellNro, List<Entity> entities) : this(lineNro, cellNro)
    {
        // Stores the caller's list itself, so a change made through either reference shows up in
        // both.
        this.entities = entities;
    }


    public static Vector2 CellSize{get{return cellSize;}}
    public List<Entity> Entities {
        get
        {
            if (entities == null)
            {
                entities = new List<Entity>();
            }
            return entities;
        }
    }
    private List<Cell> Neighbours
	{
		get 
		{
			if (neighbours == null)
			{
				// Neighbours are new Cell objects rather than board lookups, and nothing checks
				// bounds, so an edge cell gets coordinates such as -1; the order of these adds
				// sets the Up, Left, Right and Down indexes below.
				neighbours = new List<Cell> (4);
				neighbours.Add (new Cell (lineNro - 1, cellNro));
				neighbours.Add (new Cell (lineNro, cellNro - 1));
				neighbours.Add (new Cell (lineNro, cellNro + 1));
				neighbours.Add (new Cell (lineNro + 1, cellNro));
			}
				
			return neighbours;
		}
	}
	public Cell UpCell{get{return Neighbours [0];}}
	public Cell LeftCell{get{return Neighbours [1];}}
	public Cell RightCell{get{return Neighbours [2];}}
	public Cell DownCell{get{return Neighbours [3];}}
    public FloorTile RelatedTile
    {
        get
        {
            if (relatedTile == null)
            {
                relatedTile = Line.getLineByNumber(lineNro).getTileByNumber(cellNro);
            }
            return relatedTile;
        }
    }



    public override string ToString()
    {
        return "(" + lineNro + "-" + cellNro + ")";
    }

    public int CompareTo(object obj)
    {
        if(obj is Cell)
        {
            // The line difference counts 1000 times as much as the cell difference: (2,5) against
            // (1,7) gives 998, so cells are ordered by line first as long as cell numbers stay
            // below 1000.
            return (lineNro - ((Cell)obj).lineNro) * 1000 + (cellNro - ((Cell)obj).cellNro);
        }
        return -1;
    }
	public override int GetHashCode()
    {
        return lineNro * 1000 + cellNro;
    }
	public override bool Equals(object obj)
    {
        return CompareTo(obj) == 0;
    }

    public LevelLayout.CellData GetCellDataFromCell(List<LevelLayout.LineData> lines)
    {
        // The cache is keyed on the list reference, so changes made inside that same list are not
        // picked up.
        if(lastLines == lines)
        {
            return lastCellData;
        }
        lastLines = lines;
        lastCellData = lines[lineNro].Cells[cellNro];

        return lastCellData;
    }

    public object Clone()
    {
        Cell c = new Cell(lineNro, cellNro);
        // Copies the list but not the entities in it; neighbours and the tile are rebuilt on
        // demand.
        c.entities = new List<Entity>(Entities);
        return c;
    }
}
