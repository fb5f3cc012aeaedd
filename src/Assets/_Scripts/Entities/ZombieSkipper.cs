using System;
using UnityEngine;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class ZombieSkipper : Entity
{

    private List<Entity> hitEnemies = new List<Entity>();

    protected override List<Entity> GetEntitiesInCell(Cell cellInRange)
    {
        var inCell = new List<Entity>(base.GetEntitiesInCell(cellInRange));
        inCell.RemoveAll((entityInCell) => { return this.hitEnemies.Contains(entityInCell); });

        return inCell;
    }

    public override void makeDamage()
    {
        base.makeDamage();
        

        if (SingleEnemy)
        {
            if (enemyInRange != null && !hitEnemies.Contains(enemyInRange))
            {
                hitEnemies.Add(enemyInRange);
                enemyInRange = null;
            }
        }
    }
}
