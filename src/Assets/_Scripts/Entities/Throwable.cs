/*
 * Flies a spinning projectile in an arc from its thrower to a target entity or floor spot, and
 * applies its attack when it lands. Start sets the flight time and landing point, then chains two
 * DOTween vertical tweens (rise, then fall); the fall's completion calls makeDamage. Meanwhile
 * FixedUpdate moves x linearly and keeps re-aiming at a live target. makeDamage hits either the
 * target or whatever stands in range of the landing tile, spawns an optional pooled or
 * instantiated effect, and destroys the object. InitializePool, run first in Start, creates the
 * pool that spawnEffect later draws pooled effects from.
 */
using DG.Tweening;
using UnityEngine;
using FMODUnity;

public class Throwable : Entity, IPoolUser
{
    /// <summary>
    /// Passed as the damage source when an ENTITY target is hit; floor hits pass this projectile's
    /// own GameObject instead.
    /// </summary>
    [SerializeField]
    private Entity owner = null;
    /// <summary>
    /// When set, its SpawningTransform gives the launch point instead of this object's own
    /// position.
    /// </summary>
    [SerializeField]
    private ThrowerController throwerController = null;
    [SerializeField]
    private Entity target = null;
    /// <summary>
    /// Landing point for FLOOR_POSITION throws; overwritten with a predicted spot while a target
    /// exists, used as set when there is none.
    /// </summary>
    [SerializeField]
    private Vector3 targetPosition;
    /// <summary>
    /// Made the current tile on a floor landing, so range checks run from the tile the projectile
    /// lands on.
    /// </summary>
    [SerializeField]
    private FloorTile targetFloorTile;
    [SerializeField]
    private GameObject effectPrefab = null;

    [SerializeField]
    private float screenShakePower = 1f;

    [SerializeField]
    private TargetClassification targetType;

    /// <summary>
    /// Counts down by fixedDeltaTime from duration; at zero or below, horizontal motion stops.
    /// </summary>
    private float remainingTime;
    /// <summary>
    /// Total flight time in seconds; replaced in Start whenever a target is set.
    /// </summary>
    public float duration = 1f;
    /// <summary>
    /// One full turn takes 1 / revolutionsPerSecond seconds, so 10 gives a turn every 0.1 s.
    /// </summary>
    public float revolutionsPerSecond = 10f;
    /// <summary>
    /// Peak height above the launch y, reached at half the flight time.
    /// </summary>
    public float height = 3f;

    [SerializeField]
    private float attackSoundAnticipationTime = 0f;
    [SerializeField]
    [EventRef]
    private string anticipatedAttackEvent = null;

    /// <summary>
    /// Launch and landing points in x/y only; z always comes from this object's transform.
    /// </summary>
    private Vector2 initialPos;
    private Vector2 finalPos;
    private Vector2 difference;

    public Entity Owner
    {
        get { return owner; }
        set { owner = value; }
    }

    public ThrowerController ThrowerController
    {
        get { return throwerController; }
        set { throwerController = value; }
    }

    public Entity Target
    {
        get { return target; }
        set { target = value; }
    }

    public Vector3 TargetPosition
    {
        get { return targetPosition; }
        set { targetPosition = value; }
    }

    public FloorTile TargetFloorTile
    {
        get { return targetFloorTile; }
        set { targetFloorTile = value; }
    }

    public GameObject EffectPrefab
    {
        get { return effectPrefab; }
        set { effectPrefab = value; }
    }

    public float ScreenShakePower
    {
        get { return screenShakePower; }
    }

    public TargetClassification TargetType
    {
        get { return targetType; }
        set { targetType = value; }
    }

    public string AnticipatedAttackEvent
    {
        get { return anticipatedAttackEvent; }
    }

    // Use this for initialization
    protected override void Start()
    {
        InitializePool();

        if (ThrowerController != null)
            initialPos = new Vector2(ThrowerController.SpawningTransform.position.x,
                                     ThrowerController.SpawningTransform.position.y);
        else
            initialPos = (Vector2)transform.position;

        if(target != null)
        {
            // Faster targets get shorter flights, capped at 1 s: speed 2 gives min(1, 0.5) = 0.5
            // s, speed 0.5 gives min(1, 2) = 1 s, and speed 0 or less is treated as 1, giving 1 s.
            duration = Mathf.Min(1f, 1f/(target.EntitySpeed > 0f ? target.EntitySpeed : 1f));
        }

        remainingTime = duration;
        // Predicts the target's movement over the whole flight so the first aim leads it; the
        // ENTITY case reads target unchecked, so an ENTITY throw needs a target assigned.
        RecalcFinalPosition(duration);

        // DOTWEEN
        transform.DOMoveY(initialPos.y + this.height, duration / 2f, false).SetEase(Ease.OutQuad).OnComplete(() =>
        {
            // finalPos.y is read when the rise completes, so the fall heads to the landing height
            // as aimed at the midpoint of the flight.
            transform.DOMoveY(finalPos.y, duration / 2f, false).SetEase(Ease.InQuad).OnComplete(() =>
            {
                // Both classifications land the same way; which targets get hit is decided inside
                // makeDamage.
                switch (TargetType)
                {
                    case Throwable.TargetClassification.ENTITY:
                        makeDamage();
                        break;
                    case Throwable.TargetClassification.FLOOR_POSITION:
                        makeDamage();
                        break;
                    default:
                        break;
                }
            });
        });
        // Relative 360° turns on infinite incremental loops, so rotation keeps accumulating until
        // the object is destroyed.
        transform.DORotate(new Vector3(0f, 0f, 360f), 1f / this.revolutionsPerSecond, RotateMode.Fast).SetEase(Ease.Linear).SetRelative(true).SetLoops(-1, LoopType.Incremental);
        if (attackSoundAnticipationTime > 0)
        {
            // Timed from launch: duration 1 and anticipation 0.2 play the sound at 0.8 s, just
            // before impact.
            Invoke("AnticipationAttackSound", duration - attackSoundAnticipationTime);
        }
    }

    protected override void FixedUpdate()
    {
        if (remainingTime <= 0)
        {
            return;
        }
        
        if(Target != null)
        {
            // Zero prediction here, so each step aims at the target's present spot and the landing
            // point follows it as it moves.
            RecalcFinalPosition(0f);
        }

        // The fraction of flight elapsed drives x: duration 1 with remainingTime 0.25 gives t =
        // 0.75. The y value is left to the tweens.
        transform.position = new Vector3(Mathf.Lerp(initialPos.x, finalPos.x, (duration - remainingTime) / duration), transform.position.y, transform.position.z);

        remainingTime -= Time.fixedDeltaTime;
    }

    private void RecalcFinalPosition(float predictionTime)
    {
        switch (TargetType)
        {
            case Throwable.TargetClassification.ENTITY:
                finalPos = new Vector2(target.transform.position.x,
                                       target.transform.position.y);
                break;
            case Throwable.TargetClassification.FLOOR_POSITION:
                // Recalc the position
                if(target != null)
                {
                    // Stores both the predicted footstep point and the target's tile, so
                    // makeDamage later strikes that tile.
                    TargetPosition = finalPos = target.getFootstepPosition() + target.Controller.predictMovement(predictionTime);
                    TargetFloorTile = target.CurrentFloorTile;
                }
                else
                {
                    finalPos = TargetPosition;
                }
                break;
        }
    }

    private void spawnEffect(Vector2 position)
    {
        // A PoolingParticle on the prefab selects the pooled path; otherwise the prefab is
        // instantiated under this object's parent.
        PoolingParticle particle = EffectPrefab.GetComponent<PoolingParticle>();
        PoolingParticle pParticle = null;
        GameObject effect;
        if (particle != null)
        {
            // The pool key is the prefab name, which matches what InitializePool registers, since
            // a component's name is its GameObject's name.
            pParticle = GeneralPool.Instance.getObject<PoolingParticle>(EffectPrefab.name);
            effect = pParticle.gameObject;
            pParticle.Initialize();
        }
        else
        {
            effect = Instantiate(effectPrefab);
            effect.transform.SetParent(transform.parent);
        }
        // Keeps the effect on this projectile's z so it draws in the same layer depth.
        effect.transform.position = (Vector3)position + new Vector3(0f, 0f, transform.position.z);
        var entity = effect.GetComponent<Entity>();

        // Plain effects are destroyed after 5 s and pooled ones are restored to the pool after 5
        // s. Spawned entities stay and are placed on the board.
        if (entity == null && particle == null)
        {
            Destroy(effect, 5);
        }
        else if (pParticle != null)
        {
            pParticle.Invoke("Restore", 5f);
        }
        else
        {
            entity.CurrentLine = CurrentLine;
            entity.CurrentFloorTile = CurrentFloorTile;
            var level = LevelData.getSelectedLevel();
            // Snaps the spawned entity to the deploy position of this projectile's cell; line
            // numbers start at 1, hence the - 1 index into level.Lines.
            effect.transform.position = Line.calcDeployCellPosition(
                CurrentCell.lineNro,
                CurrentCell.cellNro,
                level.Lines[CurrentLine.LineNumber - 1].FirstCellOffset,
                level.CellSize
            );
        }

    }

    private void AnticipationAttackSound()
    {
        // Skipped when the event path is empty; otherwise it plays once at the main camera's
        // position.
        if (this.AnticipatedAttackEvent != string.Empty)
        {
            FMODUnity.RuntimeManager.PlayOneShot(this.AnticipatedAttackEvent, Camera.main.transform.position);
        }
    }

    public override void makeDamage()
    {
        // A count of exactly 0 stops further attacks; a negative count passes this check and is
        // never decremented below.
        if (isDead() || (this.AttackConfig.AttacksLeft == 0))
        {
            return;
        }

        if (ScreenShakePower > 0)
        {
            ScreenShake.camShake(ScreenShakePower);
        }

        // Only positive counts are consumed, so a negative AttacksLeft never runs out.
        if (AttackConfig.AttacksLeft > 0)
        {
            AttackConfig.AttacksLeft--;
        }

        switch (TargetType)
        {
            case TargetClassification.ENTITY:
                if (target == null)
                    break;
                // Damage is floored at 1, so every landed hit does at least some damage.
                int damage = Mathf.Max(1, AttacksParameters.CalcDamage(AttackConfig, target));
                target.receiveDamage(damage, AttackConfig.Damage, AttackConfig.Element, AttacksParameters.CalcStatus(AttackConfig, target), Owner.gameObject, this.AttackConfig.SmashOnAttack, (Controller != null) ? Controller.AttackHitPrefab : null, AttackConfig.AttackEvent);
                break;
            case TargetClassification.FLOOR_POSITION:
                // The tile must be set before the range updates, so cells and enemies are gathered
                // around the landing tile rather than the launch tile.
                CurrentFloorTile = TargetFloorTile;
                UpdateCellsInRange();
                UpdateEnemiesInRange(true);
                if (SingleEnemy)
                {
                    if (enemyInRangeOfAttack != null)
                    {
                        damage = Mathf.Max(1, AttacksParameters.CalcDamage(AttackConfig, enemyInRangeOfAttack));
                        enemyInRangeOfAttack.receiveDamage(damage, AttackConfig.Damage, AttackConfig.Element, AttacksParameters.CalcStatus(AttackConfig, enemyInRangeOfAttack), this.gameObject, this.AttackConfig.SmashOnAttack, (Controller != null) ? Controller.AttackHitPrefab : null, AttackConfig.AttackEvent);
                    }
                }
                else
                {
                    foreach (var enemyInRange in enemiesInRangeOfAttack) {
                        damage = Mathf.Max(1, AttacksParameters.CalcDamage(AttackConfig, enemyInRange));
                        // StatusAmount is put back after CalcStatus, so every enemy in range has
                        // its status computed from the same starting amount.
                        float oldAmount = AttackConfig.StatusAmount;
                        StateData status = AttacksParameters.CalcStatus(AttackConfig, enemyInRange);
                        float amount = AttackConfig.StatusAmount;
                        AttackConfig.StatusAmount = oldAmount;
                        enemyInRange.receiveDamage(damage, AttackConfig.Damage, AttackConfig.Element, status, this.gameObject, this.AttackConfig.SmashOnAttack, (Controller != null) ? Controller.AttackHitPrefab : null, AttackConfig.AttackEvent);
                    }
                }
                break;
            default:
                break;
        }

        // The effect appears at the final aim point. HP is then zeroed, an OnEnemyKilled notice is
        // posted with a delay of 5, and the object is destroyed immediately.
        if (effectPrefab != null)
            spawnEffect(finalPos);
        this.HP = 0;
        NotificationCenterCS.DefaultCenter.PostDelayedNotification(this, "OnEnemyKilled", 5);
        DestroyImmediate(this.gameObject);
    }

    public void InitializePool()
    {
        if (EffectPrefab == null)
        {
            return;
        }

        PoolingParticle particle = EffectPrefab.GetComponent<PoolingParticle>();
        if (particle != null)
        {
            // Creates a pool of 5 for the effect only once per name, however many projectiles
            // share the prefab.
            GeneralPool.Instance.createPoolIfDoesntExist(particle.name, particle, 5);
        }
    }

    /// <summary>
    /// FLOOR_POSITION lands on a tile and hits what is in range there; ENTITY hits the target
    /// entity directly.
    /// </summary>
    public enum TargetClassification
    {
        FLOOR_POSITION, ENTITY
    }
}
