/*
 * Keeps a map from each floor cell to the entities standing on it. The map is built once from the
 * scene's FloorTiles, then kept current by "OnEntityCellChanged" notifications that carry the
 * previous and new cell. PrintPositions writes the map to the log.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class EntitiesPositionController : MonoBehaviour
{

    private static EntitiesPositionController instance;
    /// <summary>
    /// Found in the scene on first access and cached; if none exists it stays null and the search
    /// repeats next time.
    /// </summary>
    public static EntitiesPositionController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<EntitiesPositionController>();
            }
            return instance;
        }
    }

    public Dictionary<Cell, List<Entity>> entitiesPosition;

    private float printTime = 0f;

    // Use this for initialization
    void Start()
    {
        NotificationCenterCS.DefaultCenter.AddObserver(this, "OnEntityCellChanged");
        var tiles = new List<FloorTile>(GameObject.FindObjectsOfType<FloorTile>());
        // Tiles with no CurrentLine get no entry, so a notification naming their cell makes the
        // dictionary indexer in OnEntityCellChanged throw KeyNotFoundException.
        tiles.RemoveAll(extraTile => extraTile.CurrentLine == null);
        tiles.Sort((x, y) => x.AsCell.CompareTo(y.AsCell));
        entitiesPosition = new Dictionary<Cell, List<Entity>>(tiles.Count);
        tiles.ForEach(tile =>
        {
            entitiesPosition.Add(tile.AsCell, new List<Entity>());
        });
    }

    // Update is called once per frame
    void Update()
    {
        printTime += Time.deltaTime;
        if (printTime > 2f)
        {
            printTime = 0f;
        }
    }

    public void OnEntityCellChanged(NotificationCenterCS.Notification notification)
    {
        Entity entity = notification.sender as Entity;
        Cell newCell = (Cell)notification.data["NewCell"];
        Cell prevCell = (Cell)notification.data["PrevCell"];
        // A null cell skips that side, so an entity can be added without a previous cell or
        // removed without a new one. Because adding comes before removing, a move to the same cell
        // leaves the list unchanged.
        if (newCell != null)
        {
            entitiesPosition[newCell].Add(entity);
        }
        if (prevCell != null)
        {
            entitiesPosition[prevCell].Remove(entity);
        }
    }

    public void PrintPositions()
    {
        StringBuilder sb = new StringBuilder("Entities position");
        foreach (KeyValuePair<Cell, List<Entity>> entry in entitiesPosition)
        {
            sb.Append(entry.Key.ToString());
            entry.Value.ForEach(entity =>
            {
                sb.Append(entity.DisplayName).Append(",");
            });
            sb.Append(";");
        }
        Debug.Log(sb);
    }
}
