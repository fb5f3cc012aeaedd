/*
 * Drives the guerrilla boss's animator and DOTween movement for two kinds of jump: a hop to
 * another line and cell, and a deadly jump that leaves upward and later falls onto a chosen cell.
 * moveToCell and startDeadJump only fire the Jump trigger, and moveToCell also stores the target.
 * The tweens start in OnJumpOffFloor, which branches on the GuerrillaBoss entity's IsChangingLine
 * or IsMakingDeadlyFall flag. lineTemp and cellTemp carry the target between these calls, and
 * ChangeCellAfterJump commits it to the entity when a landing tween completes.
 */
using DG.Tweening;
using UnityEngine;

public class GuerrillaBossController : MultiAttackController
{
    /// <summary>
    /// Distance the boss rises when leaving for a deadly fall, and the height above the landing
    /// spot from which makeDeadFall drops it.
    /// </summary>
    public const float deadlyJumpHeight = 10f;

    public float JumpTime { get { return jumpTime; } }

    [SerializeField]
    private float jumpTime;
    [SerializeField]
    private float height = 3f;

    /// <summary>
    /// Pending target line and cell, read by OnJumpOffFloor and ChangeCellAfterJump, so they must
    /// be set before those run.
    /// </summary>
    private Line lineTemp;
    private int cellTemp;

    public void readyAttack()
    {
        animator.SetTrigger("ReadyAttack");
    }

    public void moveToCell(Line line, int cell)
    {
        stopMovement();
        lineTemp = line;
        cellTemp = cell;
        animator.SetTrigger("Jump");
        animator.SetBool("Attack", false);
    }

    public void startDeadJump()
    {
        animator.SetTrigger("Jump");
        animator.SetBool("Attack", false);
    }

    public void makeDeadFall(Line line, int cell)
    {
        var shadow = GetComponentInChildren<Shadow>();
        Vector3 finalPos = Line.calcEnemyPosition(line, cell + 1);
        Vector3 initialPos = transform.position;

        animator.SetTrigger("DeathlyFall");
        transform.SetParent(line.transform);
        // The boss is reparented to the target line and then placed deadlyJumpHeight above the
        // landing spot, so the InQuad drop covers that distance in jumpTime.
        transform.position = finalPos + Vector3.up * deadlyJumpHeight;
        transform
            .DOMoveY(finalPos.y, jumpTime)
            .SetEase(Ease.InQuad)
            .OnComplete(() =>
            {
                lineTemp = line;
                cellTemp = cell;
                ChangeCellAfterJump();
                (entity as GuerrillaBoss).OnDeadlyFall();
            });
        // The shadow fades in over the same time as the fall.
        shadow.GetComponent<SpriteRenderer>().DOFade(1, jumpTime).SetEase(Ease.InQuad);

        // The shadow is pinned at the landing height while the body falls.
        shadow.FixedHeight = finalPos.y + shadow.OffsetY;

        // Animación de aterrizaje:
        Invoke("GrandLandAnimation", jumpTime - 0.2f);
    }

    private void LandAnimation()
    {
        animator.SetTrigger("Land");
    }

    private void GrandLandAnimation()
    {
        animator.SetTrigger("GrandLand");
    }

    public void OnJumpOffFloor()
    {
        GuerrillaBoss guerrillaB = entity as GuerrillaBoss;
        var shadow = GetComponentInChildren<Shadow>();
        if (guerrillaB.IsChangingLine)
        {
            Vector3 finalPos = Line.calcEnemyPosition(lineTemp, cellTemp + 1);

            Vector3 initialPos = transform.position;
            Vector3 change = finalPos - initialPos;
            // The arc is split by direction: jumping up, the rise to height above finalPos takes
            // 3/4 of jumpTime and the fall takes 1/4; otherwise the rise to height above the start
            // takes 1/4 and the fall takes 3/4. With jumpTime 1 on a downward jump, that is a 0.25
            // s rise and a 0.75 s fall, with Land triggered 0.55 s into the fall.
            bool jumpUp = change.y > 0;
            // Shadow tracking is paused, so the shadow slides linearly by the floor height
            // difference instead of following the arc.
            shadow.StopUpdatingPosition = true;
            shadow.transform.DOMoveY(shadow.transform.position.y + (finalPos.y - transform.position.y), jumpTime).SetEase(Ease.Linear);
            transform.DOMoveX(finalPos.x, jumpTime).SetEase(Ease.Linear);
            transform.DOMoveY(jumpUp ? finalPos.y + height : initialPos.y + height, jumpTime*(jumpUp ? 3 : 1)/4).SetEase(Ease.OutQuad).OnComplete(() =>
            {
                float tRemaining = jumpTime*(jumpUp ? 1 : 3)/4;
                Invoke("LandAnimation", tRemaining - 0.2f);
                transform.DOMoveY(finalPos.y, tRemaining).SetEase(Ease.InQuad).OnComplete(() =>
                {
                    shadow.StopUpdatingPosition = false;
                    shadow.FixedHeight = shadow.transform.position.y;
                    ChangeCellAfterJump();
                    transform.SetParent(lineTemp.transform);
                    (entity as GuerrillaBoss).OnJumpFinished();
                });
            });
            transform.DOMoveZ(finalPos.z, jumpTime).SetEase(Ease.Linear);
        }
        else if (guerrillaB.IsMakingDeadlyFall)
        {
            transform.DOMoveY(transform.position.y + deadlyJumpHeight, jumpTime).SetEase(Ease.OutQuad);
            shadow.GetComponent<SpriteRenderer>().DOFade(0, jumpTime).SetEase(Ease.OutQuad);
        }
    }


    private void ChangeCellAfterJump()
    {
        entity.CurrentLine = lineTemp;
        FloorTile oldFloorTile = entity.CurrentFloorTile;
        entity.CurrentFloorTile = lineTemp.getTileByNumber(cellTemp);
        // The old cell is passed as null when the entity had no tile before.
        entity.OnCellChanged(oldFloorTile != null ? oldFloorTile.AsCell : null, entity.CurrentFloorTile.AsCell);
    }

    public void OnAttackReady()
    {
        (entity as GuerrillaBoss).setAttackReady(true);
    }


}
