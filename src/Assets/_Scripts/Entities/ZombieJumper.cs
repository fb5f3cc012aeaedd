/*
 * Makes an entity that hops over the cell ahead instead of fighting, or instead of walking into a
 * hidden tile. On an encounter it jumps when neither its own cell nor the next holds a blocking
 * opponent. It also jumps on entering a good tile that sits before a hidden one, or after a fight
 * beside such a gap. The jumping flag, set before each controller jump, suppresses further checks
 * and normal tile handling. It stays set until manageLanding waits movementDelay and moveDelayed
 * clears it and walks right again.
 */
using UnityEngine;
using System.Collections.Generic;

public class ZombieJumper : Entity {

    [SerializeField]
    private float movementDelay;
    private bool jumping = false;

    public override bool IsJumping
    {
        get
        {
            return this.jumping;
        }
    }

    public override void manageEncounter()
    {
        // While airborne, encounters are ignored until moveDelayed resets the flag.
        if (jumping)
        {
            return;
        }

        bool canJump = CanJumpOnEncounter();

        if (canJump)
        {
            if (!jumping)
            {
                jumping = true;
                Controller.jump();
            }
            return;
        }

        if (!jumping)
            base.manageEncounter();
    }

    /**
     * @return Returns if there is no enemy in RightCells
    **/
    private bool CanJumpOnEncounter()
    {
        // No tile to the right means there is nowhere to land.
        if (CurrentCell.RightCell.RelatedTile == null)
            return false;

        List<Entity> entitiesPositionNextCell = EntitiesPositionController.Instance.entitiesPosition[CurrentCell.RightCell];
        
        List<Entity> entitiesPositionCurrentCell = EntitiesPositionController.Instance.entitiesPosition[CurrentCell];
        // In this cell an opponent blocks the jump unless it is jumpable; in the next cell any
        // live targetable opponent blocks it.
        bool entityInCurrent = entitiesPositionCurrentCell.Exists((entity) => entity.IsEnemy != IsEnemy && entity.isAlive() && !entity.IsJumpable);
        bool entityInNext = entitiesPositionNextCell.Exists((entity) => entity.IsEnemy != IsEnemy && entity.isAlive() && entity.IsTargetable);

        bool canJump = !entityInNext && !entityInCurrent && !(CurrentCell.RightCell.RelatedTile.FloorType == TileType.HIDDEN);
        return canJump;
    }

    public override void manageNoEnemy()
    {

        //I just finish a fight and there is a gap in front of me.
        if (!jumping && WasFighting && CurrentCell.RightCell != null && CanJumpHole(CurrentCell.RelatedTile))
        {
            jumping = true;
            controller.jump();
        }
        else
        {
            base.manageNoEnemy();
        }
    }
    
    public void manageLanding()
    {
        enemyInRange = null;
        // Holds the entity in place after landing; a dead entity never schedules moveDelayed, so
        // its jumping flag stays set.
        this.IsWaiting = true;
        if (isAlive())
            Invoke("moveDelayed", movementDelay);
    }

    private void moveDelayed()
    {
        // Clearing the flag here rather than on landing keeps encounter and tile checks off during
        // the pause after landing.
        jumping = false;
        this.IsWaiting = false;
        UpdateCellsInRange();
        this.controller.moveRight(Speed);
    }

    protected override void OnFloorTileEntered(FloorTile previousFloorTile, FloorTile newFloorTile)
    {
        if (jumping)
        {
            // Mid-jump, cell bookkeeping still updates, but base tile handling and new jump checks
            // are skipped.
            this.OnCellChanged(previousFloorTile == null ? null : previousFloorTile.AsCell, newFloorTile.AsCell);
            return;
        }

        if (CanJumpHole(newFloorTile))
        {
            jumping = true;
            controller.jump();
        }
        else
        {
            base.OnFloorTileEntered(previousFloorTile, newFloorTile);
        }
    }

    /**
     * @return Indica si la tercera casilla del carril es un tileHole.
     */
    private bool CanJumpHole(FloorTile newFloorTile)
    {
        // True only when the entered tile is GOOD, the tile right after it is HIDDEN, and no live
        // targetable opponent stands on the entered tile's cell.
        FloorTile nextNextTile = newFloorTile.AsCell.RightCell.RelatedTile;
        
        List<Entity> entitiesPositionCell = EntitiesPositionController.Instance.entitiesPosition[newFloorTile.AsCell];
        bool entityInRightCell = entitiesPositionCell.Exists((entity) => entity.IsEnemy != IsEnemy && entity.isAlive() && entity.IsTargetable);

        return !entityInRightCell && nextNextTile != null && newFloorTile.FloorType == TileType.GOOD && nextNextTile.FloorType == TileType.HIDDEN && newFloorTile;

    }
}
