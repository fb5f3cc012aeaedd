/*
 * A droppable that carries a unit detail taken from a dying entity. When first grabbed, it flies
 * toward x -15 and y 7 and then destroys itself, while its unit is added to the scene's
 * SlotsDeployController.
 */
using UnityEngine;
using DG.Tweening;

public class ZombieDroppedInGame : DroppableInGame
{
    UnitDetail unitRelated;
    [SerializeField]
    SpriteRenderer zombieFaceImg;
    public UnitDetail UnitRelated
    {
        get
        {
            return unitRelated;
        }
        set
        {
            unitRelated = value;
        }
    }
    public override void Grab()
    {
        if (!grabbed)
        {
            grabbed = true;
             transform.DOMoveX(-15, 1).SetEase(Ease.OutCubic).OnComplete(() =>
             {
                 Destroy(gameObject);
             });
             transform.DOMoveY(7, 1).SetEase(Ease.OutCirc);
            // The unit is added right away, not when the flight ends.
            FindObjectOfType<SlotsDeployController>().AddUnitDetail(unitRelated);
        }
    }

    public override DroppableInGame makeDropable(Entity dyingEntity)
    {
        // The base result must be a ZombieDroppedInGame, or this cast throws.
        ZombieDroppedInGame zombieDropable = (ZombieDroppedInGame)base.makeDropable(dyingEntity);
        zombieDropable.zombieFaceImg.sprite = dyingEntity.ZombieDropped.EntityDataRelated.Icon.IconIdle;
        zombieDropable.UnitRelated = dyingEntity.ZombieDropped;
        return zombieDropable;
    }
}
