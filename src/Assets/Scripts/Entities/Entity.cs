/*
 * Implements one unit on a grid of lines and cells: it tracks health, a shield, a status effect
 * and an attack configuration, and most attack properties simply forward to the Attack object.
 * Each fixed step it counts down an optional self-destruct timer, rescans the cells in view for
 * targets, then either runs an attack cycle timed by 1/HitRate or keeps walking. Moving units poll
 * their floor tile in a coroutine; entering a tile can push them up or down a line or drop them
 * into a pit, and every cell change recomputes the cells in view and attack range. Damage enters
 * through receiveDamage, which redirects to a live shield, applies HP and status, then handles
 * death, reflection and counter-attacks. UpdateCellsInRange must run before the enemy scans,
 * because the scans only read the cached cell lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spriter2UnityDX;
using UnityEngine.SceneManagement;

public class Entity : MonoBehaviour {

	[SerializeField]
	protected bool isGoingRight = true;
	/// <summary>
	/// Walking direction passed to moveRight/moveLeft and to SetCellsInRange when range cells are
	/// computed.
	/// </summary>
	[SerializeField]
	private float destructionTime = -1;

	public string DisplayName {
		get { return displayName == string.Empty ? PrefabName : displayName; }
	}

	public EntityData EntityDataRelated {
		get {
			return entityDataRelated;
		}
		set {
			entityDataRelated = value;
		}
	}

	public int Weight {
		get {
			return weight;
		}
		set {
			weight=value;
		}
	}

	public int MaxHP {
		get {
			return maxHP;
		}
		set {
			maxHP = value;
		}
	}
	public int HP {
		get {
			return hp;
		}
		set {
			// The setter clamps to [0, maxHP] and refreshes any bar. For example, with maxHP 10
			// and hp 4, HP -= 15 stores 0, not -11, so isDead becomes true at once. Changing MaxHP
			// later does not re-clamp hp.
			hp = Mathf.Clamp(value,0,maxHP);
			if (healthBar != null) {
				healthBar.UpdateHealth (hp,maxHP);
			}
		}
	}

	public float DestructionTime {
		get {
			return destructionTime;
		}
		set {
			destructionTime = value;
		}
	}
	public HealthBar HealthBar {
		set {
			healthBar = value;
		}
	}
	public float Speed {
		get {
			return speed;
		}
		set {
			speed=value;
		}
	}
	public UnitType Type {
		get {
			// While the shield is alive, its type is reported instead of this entity's own type,
			// so damage and status calculations against this entity see the shield.
			return Shield != null && Shield.isAlive () ? Shield.Type : type;
		}
		set {
			type=value;
		}
	}
	public Element Element {
		get {
			return Shield != null && Shield.isAlive () ? Shield.Element : element;
		}
		set {
			element=value;
		}
	}
	public StateData.StateFlag StateImmunity {
		get {
			return stateImmunity;
		}
		set {
			stateImmunity=value;
		}
	}
	public bool ReflectsRangedAttacks {
		get {
			return reflectsRangedAttacks;
		}
		set {
			reflectsRangedAttacks=value;
		}
	}
	public float ReflectDamagePercentage {
		get {
			return reflectDamagePercentage;
		}
		set {
			reflectDamagePercentage=value;
		}
	}
	public virtual Attack AttackConfig {
		get {
			return attackConfig;
		}
		protected set {
			attackConfig=value;
		}
	}
	public Entity Shield {
		get {
			return shieldEntity;
		}
		set {
			shieldEntity=value;
		}
	}
	public string PrefabName {
		get {
			if (string.IsNullOrEmpty (prefabName)) {
				prefabName = this.name;
			}
			return prefabName;
		}
		set {
			prefabName = value;
		}
	}

	/// <summary>
	/// Only this getter tolerates a missing Attack; its setter and every other attack-forwarding
	/// property below dereference attackConfig directly, so they need one assigned.
	/// </summary>
	public bool AttackEnabled {
		get {
			return attackConfig != null && attackConfig.AttackEnabled;
		}
		set {
			attackConfig.AttackEnabled=value;
		}
	}
	public int Damage {
		get {
			return attackConfig.Damage;
		}
		set {
			attackConfig.Damage=value;
		}
	}
	public float HitRate {
		get {
			return attackConfig.HitRate;
		}
		set {
			attackConfig.HitRate=value;
		}
	}
	public float ViewRange {
		get {
			return attackConfig.ViewRange;
		}
		set {
			attackConfig.ViewRange=value;
		}
	}
	public float RealViewRange {
		get {
			// Converts a range counted in cells into world units using the cell width. For
			// example, ViewRange 3 with a cell size x of 1.5 gives 4.5.
			return ViewRange * LevelLoading.Instance.getCellSize ().x;
		}
	}
	public float AttackRange {
		get {
			return attackConfig.AttackRange;
		}
		set {
			attackConfig.AttackRange=value;
		}
	}
	public float RealAttackRange {
		get {
			return AttackRange * LevelLoading.Instance.getCellSize ().x;
		}
	}
	public bool SingleLineRange {
		get {
			return attackConfig.SingleLineRange;
		}
		set {
			attackConfig.SingleLineRange=value;
		}
	}
	public bool SingleSubLineRange {
		get {
			return attackConfig.SingleSubLineRange;
		}
		set {
			attackConfig.SingleSubLineRange=value;
		}
	}
	public bool CheckRangeBothSides {
		get {
			return attackConfig.CheckRangeBothSides;
		}
		set {
			attackConfig.CheckRangeBothSides=value;
		}
	}
	public bool CheckRangeBothSidesAttack {
		get {
			return attackConfig.CheckRangeBothSidesAttack;
		}
		set {
			attackConfig.CheckRangeBothSidesAttack=value;
		}
	}
	public int LimitRangeOnSides {
		get {
			return attackConfig.LimitRangeOnSides;
		}
		set {
			attackConfig.LimitRangeOnSides=value;
		}
	}
	public bool SingleEnemy {
		get {
			return attackConfig.SingleEnemy;
		}
		set {
			attackConfig.SingleEnemy=value;
		}
	}
	public bool FriendlyFire {
		get {
			return attackConfig.FriendlyFire;
		}
		set {
			attackConfig.FriendlyFire=value;
		}
	}
	public bool HasCounterAttack {
		get {
			return attackConfig.HasCounterAttack;
		}
		set {
			attackConfig.HasCounterAttack=value;
		}
	}

	public bool IsThrowable {
		get {
			return attackConfig.IsThrowable;
		}
		set {
			attackConfig.IsThrowable = value;
		}
	}

	public float ScreenShakePower {
		get {
			return attackConfig.ScreenShakePower;
		}
		set {
			attackConfig.ScreenShakePower = value;
		}
	}
	public bool IsEnemy {
		get {
			return isEnemy;
		}
		set {
			isEnemy=value;
		}
	}
	public virtual bool IsTargetable {
		get {
			return isTargetable;
		}
		set {
			isTargetable=value;
		}
	}
	public virtual bool IsJumping {
		get {
			return false;
		}
	}

	public List<Entity> UntargetableByEntitiesPrefabs {
		get { return untargetableByEntitiesPrefabs; }
	}

	public bool IsJumpable {
		get {
			return isJumpable;
		}
		set {
			isJumpable=value;
		}
	}
	public bool IsWaiting {
		get {
			return isWaiting;
		}
		set {
			isWaiting=value;
			// Setting true also stops the controller at once; setting false does not restart it,
			// so walking resumes through manageNoEnemy on a later fixed step.
			if (Controller != null && this.IsWaiting) {
				Controller.stopMovement ();
			}
		}
	}

	public bool IgnoreFloorDeviations {
		get {
			return ignoreFloorDeviations;
		}
		set {
			ignoreFloorDeviations=value;
		}
	}

	public Line CurrentLine {
		get {
			return currentLine;
		}
		set {
			currentLine = value;
			// Keeps currentLineNro in step with the line; it is -1 when the line is cleared.
			// OnFloorTileEntered reads the number to find the neighbouring lines.
			currentLineNro = value != null ? value.LineNumber : -1;
		}
	}

	public bool isOnSameLine(Line entityLine) {
		return entityLine == CurrentLine;
	}

	public int CurrentSubLine {
		get {
			return currentSubLine;
		}
		set {
			currentSubLine=value;
		}
	}
	public FloorTile CurrentFloorTile {
		get {
			return currentFloorTile;
		}
		set {
			currentFloorTile=value;
		}
	}

	public Cell CurrentCell {
		get {
			// Requires CurrentFloorTile to be set; range calculations and InRange checks rely on
			// this.
			return CurrentFloorTile.AsCell;
		}
	}

	public int CurrentLineNro {
		get {
			return currentLineNro;
		}
	}

	public bool UsesHealthBar {
		get {
			return usesHealthBar;
		}
		set {
			usesHealthBar=value;
		}
	}
	public List<ResourceDropDetail> ResourcesDropped {
		get {
			return resourcesDropped;
		}
	}
	public UnitDetail ZombieDropped {
		get {
			return zombieDropped;
		}
		set {
			zombieDropped=value;
		}
	}
	public bool EndReached {
		get {
			return endReached;
		}
		set {
			endReached=value;
		}
	}
	public Entity EnemyInRange {
		get {
			return enemyInRange;
		}
	}
	public List<Cell> CellsInViewRange {
		get {
			// Both range getters return copies, so callers cannot change the cached lists that the
			// enemy scans read.
			return new List<Cell>(cellsInRange);
		}
	}
	public List<Cell> CellsInAttackRange {
		get {
			return new List<Cell>(cellsInAttackRange);
		}
	}

	public bool IsGoingRight {
		get {
			return isGoingRight;
		}
	}
	public EntityController Controller {
		get {
			return controller;
		}
	}
	public StateEffect StateEffect {
		get {
			return stateEffect;
		}
	}

	public float EntitySpeed {
		// Multiplier taken from the active state's TimeSpeed, 1 with no state. It scales the
		// countdown of the attack timer.
		get{ return this.StateEffect != null ? this.StateEffect.State.TimeSpeed : 1; }
	}

	public bool WasFighting {
		get {
			return wasFighting;
		}
	}

	/// <summary>
	/// The list fields serve the multi-target mode; the single enemyInRange / enemyInRangeOfAttack
	/// fields serve SingleEnemy mode.
	/// </summary>
	protected List<Entity> enemiesInRange = new List<Entity> ();

	protected List<Cell> cellsInRange = new List<Cell>();
	protected List<Cell> cellsInAttackRange = new List<Cell>();
	protected List<Entity> enemiesInRangeOfAttack = new List<Entity> ();

	protected Entity enemyInRange;
	protected Entity enemyInRangeOfAttack;
	/// <summary>
	/// Seconds left before the next attack. It is counted down in both manageEncounter and
	/// manageNoEnemy, so it keeps running between fights.
	/// </summary>
	protected float timeUntilNextAttack;

	protected EntityController controller;
	protected StateEffect stateEffect;

	private bool wasFighting = false;

	public const float FLOOR_TILE_CHECK_WAITING_TIME = 0.05f;
	public const float ENEMY_CHECK_WAITING_TIME = 0.05f;

	public const string FILTER_NAME="";

	/// <summary>
	/// Caches the controller and hover. A health bar is created only in the scene named "Game", and
	/// only if none was assigned and UsesHealthBar is set.
	/// </summary>
	protected virtual void Awake() {
		controller = this.GetComponent<EntityController> ();
		entityHover = this.GetComponentInChildren<EntityHover> ();
		if (rootObject == null) {
			rootObject = this.gameObject;
		}
		if (this.healthBar == null && UsesHealthBar && SceneManager.GetActiveScene ().name == "Game") {
			this.healthBar = HealthBar.CreateHealthBar (this);
		}
	}

	protected virtual void Start () {
		// Entities without an enabled attack never compute range cells and never poll floor tiles.
		// Stationary ones (Speed 0) compute their range once here.
		if (!AttackEnabled) {
			return;
		}
		if (Speed > 0) {
			StartCoroutine (checkForFloorTilePeriodically ());
		}
		UpdateCellsInRange ();
	}

	protected virtual void FixedUpdate () {
		// The self-destruct timer runs before the attack check, so it also ends entities whose
		// attack is disabled or who are waiting.
		if (DestructionTime > 0) {
			DestructionTime -= Time.fixedDeltaTime;
			if (DestructionTime <= 0) {
				entityEnd ();
				return;
			}
		}

		if (!AttackEnabled || IsWaiting) {
			return;
		}

		UpdateEnemiesInRange (false);
		if (areEnemiesInRange()) {
			wasFighting = true;
			manageEncounter ();
		} else {
			// wasFighting is cleared only after manageNoEnemy, so overrides of it still see
			// whether the previous step was a fight.
			manageNoEnemy ();
			wasFighting = false;
		}
	}

	protected void UpdateCellsInRange () {
		// Recomputes the view cells and then the attack cells. Both lists are filled in place by
		// the Attack object.
		CalcCellsInRange (false);
		CalcCellsInRange (true);
	}

	/// <summary>
	/// Rescans targets from the cached cell lists. For a view scan it first keeps the current
	/// target(s) while they are alive and still inside the view cells, which avoids a full rescan.
	/// In SingleEnemy mode, cells are visited in list order and the first valid entity wins. View
	/// scans only accept the opposing side; attack scans also accept allies when FriendlyFire is
	/// set. Entities whose untargetable list holds a prefab with this PrefabName are skipped.
	/// </summary>
	protected virtual void UpdateEnemiesInRange (bool ofAttack) {
		if (SingleEnemy) {
			if (!ofAttack && enemyInRange != null && enemyInRange.isAlive() && cellsInRange.Contains(enemyInRange.CurrentCell)) {
					return;
			}
				
			List <Cell> cells = ofAttack ? cellsInAttackRange : cellsInRange;
			foreach (Cell cellInRange in cells) {
				// In single mode, a cell missing from the position map is logged and skipped
				// instead of being indexed.
				if (EntitiesPositionController.Instance.entitiesPosition.ContainsKey(cellInRange)) {
					List <Entity> entitiesInCellInRange = GetEntitiesInCell (cellInRange);
					if (ofAttack) {
						enemyInRangeOfAttack = entitiesInCellInRange.Find (delegate(Entity possibleEnemy) {
							return possibleEnemy != null && possibleEnemy.IsTargetable && possibleEnemy.isAlive () && (FriendlyFire || this.IsEnemy != possibleEnemy.IsEnemy) && !possibleEnemy.UntargetableByEntitiesPrefabs.Exists (delegate(Entity untargetableEntity) {
								return untargetableEntity.PrefabName == this.PrefabName;
							});
						});
						if (enemyInRangeOfAttack != null) {
							return;
						}
					} else {
						enemyInRange = entitiesInCellInRange.Find (delegate(Entity possibleEnemy) {
							return possibleEnemy != null && possibleEnemy.IsTargetable && possibleEnemy.isAlive () && this.IsEnemy != possibleEnemy.IsEnemy && !possibleEnemy.UntargetableByEntitiesPrefabs.Exists (delegate(Entity untargetableEntity) {
								return untargetableEntity.PrefabName == this.PrefabName;
							});
						});
						if (enemyInRange != null) {
							return;
						}
					}
				} else {
					Debug.LogError ("Searching for cell " + cellInRange + " not found in entitiesposition");
				}
			}
		} else {
			// A single target that is still valid keeps the whole current list unchanged,
			// including entries that may have died since it was built.
			if (!ofAttack && enemiesInRange.Exists (delegate(Entity enemy) {
				return enemy != null && enemy.isAlive () && cellsInRange.Contains (enemy.CurrentCell);
			})) {
				return;
			}
			if (ofAttack) {
				// The lists are cleared and rebuilt from every cell, so an entity in several
				// listed cells appears once per cell.
				enemiesInRangeOfAttack.Clear ();
			} else {
				enemiesInRange.Clear ();
			}
			List <Cell> cells = ofAttack ? cellsInAttackRange : cellsInRange;
			foreach (Cell cellInRange in cells) {
				List <Entity> entitiesInCellInRange = GetEntitiesInCell (cellInRange);
				List <Entity> possibleEnemies = entitiesInCellInRange.FindAll (delegate(Entity possibleEnemy) {
					return possibleEnemy != null && possibleEnemy.IsTargetable && possibleEnemy.isAlive () && ((ofAttack && FriendlyFire) || this.IsEnemy != possibleEnemy.IsEnemy) && !possibleEnemy.UntargetableByEntitiesPrefabs.Exists (delegate(Entity untargetableEntity) {
						return untargetableEntity.PrefabName == this.PrefabName;
					});
				});
				if (ofAttack) {
					enemiesInRangeOfAttack.AddRange (possibleEnemies);
				} else {
					enemiesInRange.AddRange (possibleEnemies);
				}
			}
			//Filter single sub line
			if (ofAttack && SingleSubLineRange) {
				ReduceIfSingleSubLineRange ();
			}
		}
	}

	/// <summary>
	/// Returns the list held by the position map itself, not a copy. Subclasses may override the
	/// lookup.
	/// </summary>
	protected virtual List <Entity> GetEntitiesInCell (Cell cellInRange) {
		return EntitiesPositionController.Instance.entitiesPosition [cellInRange];
	}

	[SerializeField]
	private string displayName;
	[SerializeField]
	private GameObject rootObject;
	[SerializeField]
	private EntityData entityDataRelated;
	[SerializeField]
	private int weight;
	[SerializeField]
	private int maxHP;
	[SerializeField]
	private int hp;
	[SerializeField]
	protected HealthBar healthBar;
	[SerializeField]
	private GameObject shadow;
	[SerializeField]
	private float speed;
	[SerializeField]
	private UnitType type;
	[SerializeField]
	private Element element=Element.NEUTRAL;
	[SerializeField]
	[EnumFlag]
	protected StateData.StateFlag stateImmunity;
	[SerializeField]
	private bool reflectsRangedAttacks;
	[SerializeField]
	[Range(0.01f,1)]
	private float reflectDamagePercentage=1;
	[SerializeField]
	private Attack attackConfig;
	[SerializeField]
	private Entity shieldEntity;
	private EntityHover entityHover;
	private string prefabName;
	[SerializeField]
	private bool isEnemy;
	[SerializeField]
	private bool isTargetable=true;
	[SerializeField]
	private bool isJumpable=true;
	[SerializeField]
	private List<Entity> untargetableByEntitiesPrefabs;
	[SerializeField]
	private bool isWaiting = false;
	[SerializeField]
	private bool ignoreFloorDeviations = false;
	[SerializeField]
	private Line currentLine;
	[SerializeField]
	private int currentSubLine=1;
	public const int maxSubLine = 2;
	public const int minSubLine = 0;

	private FloorTile forcedNextFloorTile;

	[SerializeField]
	private FloorTile currentFloorTile;
	[SerializeField]
	private int currentLineNro = -1;
	[SerializeField]
	private bool usesHealthBar=true;

	[SerializeField]
	private List<ResourceDropDetail> resourcesDropped;
	private UnitDetail zombieDropped;
	private bool dropDropped = false;
	private bool endReached=false;

	private bool alreadyHit = false;
	private bool counterAttacking = false;

	private const bool instantiateHitParticle = true;

	[SerializeField]
	private bool debugFloortile;

	public virtual void setLevel(int unitLevel) {
		GameProgress gp = GameProgress.getGameProgress ();
		UnitImprovement ui = gp.getUnitImprovementByLevel (EntityDataRelated, unitLevel);
		this.Speed = ui.Speed;
		this.Damage = ui.Damage;
		this.MaxHP = ui.Life;
		this.ViewRange = ui.Range;
		this.HitRate = ui.HitRate;
		// HP is set last because its setter clamps to maxHP; this makes the unit start each level
		// at full health under the new MaxHP.
		this.HP = MaxHP;
	}

	public virtual void manageEncounter () {
		// AttacksLeft of 0 means exhausted. Negative values act as unlimited, because makeDamage
		// only decrements positive counts.
		if (isDead() || AttackConfig == null || AttackConfig.AttacksLeft == 0) {
			return;
		}
		if (controller != null) {
			controller.stopMovement ();
		}
		// When the timer reaches zero the unit attacks and the timer resets to 1/HitRate. For
		// example, HitRate 2 gives 0.5 s; with EntitySpeed 0.5 each step removes half of
		// fixedDeltaTime, so the wait doubles to 1 s.
		if (timeUntilNextAttack <= 0) {
			if (IsThrowable) {
				(controller as ThrowerController).TargetEntity = enemyInRange;
			}
			if (controller != null) {
				controller.attack();
			}

			// Damage is applied here only without a controller or with a constant-attack
			// controller; otherwise makeDamage is not called from this method.
			if (controller == null || controller.isConstantAttack) {
				makeDamage ();
			}
			timeUntilNextAttack = 1 / HitRate;
		} else {
			timeUntilNextAttack -= Time.fixedDeltaTime * EntitySpeed;
		}
	}

	public virtual void manageNoEnemy () {
		// The timer counts down even with no enemy, so an attack can start as soon as the next
		// encounter begins. Without a controller nothing else happens.
		timeUntilNextAttack -= Time.fixedDeltaTime * EntitySpeed;
		if (controller != null) {
			controller.stopAttack ();
		} else {
			return;
		}
		if (isAlive() && !IsWaiting) {
			if (IsGoingRight) {
				controller.moveRight (Speed);
			} else {
				controller.moveLeft (Speed);
			}
		} else {
			controller.stopMovement ();
		}
	}

	/// <summary>
	/// Polls each fixed step until the entity dies or is destroyed, and requires CurrentLine to be
	/// set. A pending forcedNextFloorTile (set while changing lines) replaces any other detected
	/// tile change. When the detected tile equals the forced one, the forced tile is cleared and
	/// the entered handler runs again, even if that tile is already current. CurrentLine itself is
	/// not updated here.
	/// </summary>
	private System.Collections.IEnumerator checkForFloorTilePeriodically() {
		while (this != null && !isDead ()) {
			FloorTile newFloorTile;
			newFloorTile = CurrentLine.getCurrentFloorTile (this.transform.position);
			if ((newFloorTile != null && newFloorTile != CurrentFloorTile) ||
			                             (forcedNextFloorTile != null && newFloorTile == forcedNextFloorTile)) {
				bool forceTile = forcedNextFloorTile != null && newFloorTile != forcedNextFloorTile;
				if (forceTile) {
					newFloorTile = forcedNextFloorTile;
				} else {
					forcedNextFloorTile = null;
				}
				FloorTile prevFloorTile = CurrentFloorTile;
				CurrentFloorTile = newFloorTile;
				this.OnFloorTileEntered (prevFloorTile, newFloorTile);
			}
			yield return new WaitForFixedUpdate ();
		}
	}

	public const float PIT_FALL_DELAY = 0.1f;

	protected virtual void OnFloorTileEntered(FloorTile previousFloorTile, FloorTile newFloorTile) {
		bool leftMap = false;
		// A hidden tile acts as a pit: the entity stops, its shadow hides, it falls after
		// PIT_FALL_DELAY, and it is reported as having left the map.
		if (newFloorTile.Hidden) {
			IsWaiting = true;
			shadow.SetActive (false);
			Invoke ("delayedFall", PIT_FALL_DELAY);
			leftMap = true;
		} else {
			switch (newFloorTile.FloorType) {
			case TileType.GO_UP:
				// With IgnoreFloorDeviations set, or when the controller cannot move up, the
				// entity falls instead of changing line. Up means the line numbered one lower; the
				// forced tile has the same tile number there.
				if (controller.canMoveUp () && !IgnoreFloorDeviations) {
					forcedNextFloorTile = Line.getLineByNumber (this.CurrentLineNro - 1).getTileByNumber(CurrentFloorTile.TileNumber);
					controller.moveUp (Speed);
				} else {
					Invoke ("delayedFall", PIT_FALL_DELAY);
					leftMap = true;
				}
				break;
			case TileType.GO_DOWN:
				// Mirrors GO_UP, moving to the line numbered one higher.
				if (controller.canMoveDown () && !IgnoreFloorDeviations) {
					forcedNextFloorTile = Line.getLineByNumber (this.CurrentLineNro + 1).getTileByNumber(CurrentFloorTile.TileNumber);
					controller.moveDown (Speed);
				} else {
					Invoke ("delayedFall", PIT_FALL_DELAY);
					leftMap = true;
				}
				break;
			case TileType.GO_BOTH:
				// Tries the tile's proposed direction first, then the other one, and falls if
				// neither is possible. For example, with up proposed and canMoveUp false but
				// canMoveDown true, the first block is skipped and the second moves down. With
				// IgnoreFloorDeviations set, neither block breaks, so the entity always falls.
				bool up = newFloorTile.getSetNextDirection() == TileType.GO_UP;
				bool canMoveInProposedDirection = false;
				bool canGoDown = false;
				if (up) {
					canMoveInProposedDirection = controller.canMoveUp ();
				} else {
					canGoDown = controller.canMoveDown ();
				}
				if ((up && canMoveInProposedDirection) ||
				    (!up && !canGoDown && controller.canMoveUp ())) {
					if (!IgnoreFloorDeviations) {
						forcedNextFloorTile = Line.getLineByNumber (this.CurrentLineNro - 1).getTileByNumber(CurrentFloorTile.TileNumber);
						controller.moveUp (Speed);
						break;
					}
				}
				if ((!up && canGoDown) ||
				           up && controller.canMoveDown ()) {
					if (!IgnoreFloorDeviations) {
						forcedNextFloorTile = Line.getLineByNumber (this.CurrentLineNro + 1).getTileByNumber(CurrentFloorTile.TileNumber);
						controller.moveDown (Speed);
						break;
					}
				}
				Invoke ("delayedFall", PIT_FALL_DELAY);
				leftMap = true;
				break;
			default:
				// Debug aid: tints the previous tile white and the entered tile black.
				if (debugFloortile) {
					if (previousFloorTile != null) {
						previousFloorTile.GetComponent<SpriteRenderer> ().color = Color.white;
					}
					if (newFloorTile != null) {
						newFloorTile.GetComponent<SpriteRenderer> ().color = Color.black;
					}
				}
				break;
			}
		}
		// A fall passes a null new cell so listeners know the entity left the grid.
		OnCellChanged (previousFloorTile == null ? null : previousFloorTile.AsCell, leftMap ? null : newFloorTile.AsCell);
	}

	/// <summary>
	/// Recomputes both range lists, then posts OnEntityCellChanged with NewCell and PrevCell
	/// entries; either entry may be null.
	/// </summary>
	public void OnCellChanged(Cell previousCell, Cell newCell) {
		UpdateCellsInRange ();
		Hashtable hashtable = new Hashtable ();
		hashtable.Add ("NewCell", newCell);
		hashtable.Add ("PrevCell", previousCell);
		NotificationCenterCS.DefaultCenter.PostNotification (this, "OnEntityCellChanged",hashtable);
	}

	/// <summary>
	/// Handles a status effect tick. A dead entity drops the effect, and stale effects other than
	/// the current one are ignored. Damage per second is passed as both actual and normal damage
	/// with no attacker, so it triggers no reflection or counter. It requires a Controller.
	/// </summary>
	public void OnStatusEffectApplied(StateEffect effect) {
		if (isDead ()) {
			RemoveStatusEffect (effect);
			return;
		}
		if (effect == stateEffect) {
			if (effect.State.DamagePerSecond != 0) {
				receiveDamage (effect.State.DamagePerSecond, effect.State.DamagePerSecond, effect.State.AsElement (), null, null, false, Controller.AttackHitPrefab);
			}
		}
	}

	public void RemoveStatusEffect(StateEffect effect) {
		if (effect == stateEffect) {
			// The field is cleared before EndEffect, so anything EndEffect triggers no longer sees
			// this effect as current.
			stateEffect = null;
			effect.EndEffect ();
			controller.RemoveState (effect.State);
		}
	}

	private void delayedFall() {
		// Kills the entity, places it in z relative to the current floor tile, slides it down to
		// local y -10 over 0.5 s, and moves its renderer to the Background sorting layer.
		getKilled ();
		transform.position = new Vector3 (transform.position.x, transform.position.y, CurrentFloorTile.transform.position.z - 1);
		transform.DOLocalMoveY (-10, 0.5f).SetEase (Ease.Linear);
		GetComponentInChildren<EntityRenderer> ().SortingLayerName = "Background";
	}

	public virtual void makeDamage () {
		// With the precedence as written, the method returns when the entity is dead and has no
		// AttackOnDying, or when no attacks are left.
		if (isDead () && !AttackConfig.AttackOnDying || AttackConfig.AttacksLeft == 0) {
			return;
		}
		if (ScreenShakePower > 0f) {
			ScreenShake.camShake (ScreenShakePower);
		}
		// Exploding units kill themselves first. With AttackOnDying set, manageDead has already
		// run makeDamage once while dead, so this call returns to avoid a second strike.
		if (isAlive() && AttackConfig.ExplodeOnAttack) {
			getKilled ();
			if (AttackConfig.AttackOnDying) {
				return;
			}
		}
		if (AttackConfig.AttacksLeft > 0) {
			AttackConfig.AttacksLeft--;
		}
		// Targets are rescanned from the attack cells at the moment of the strike, not taken from
		// the view scan.
		UpdateEnemiesInRange (true);
		int damage;
		if (SingleEnemy) {
			if (enemyInRangeOfAttack != null) {
				// Damage is at least 1 even when the calculation yields 0 or less.
				damage = Mathf.Max (1,AttacksParameters.CalcDamage (attackConfig, enemyInRangeOfAttack));
				enemyInRangeOfAttack.receiveDamage (damage, attackConfig.Damage, attackConfig.Element, AttacksParameters.CalcStatus (attackConfig, enemyInRangeOfAttack),this.gameObject, attackConfig.SmashOnAttack, Controller != null ? Controller.AttackHitPrefab : null, attackConfig.AttackEvent);
			}
		} else {
			StateData stateApplied;
			float initialStateAmount = attackConfig.StatusAmount;
			float baseStateAmount;
			// StatusAmount is captured before CalcStatus changes it and is written back
			// afterwards, so each enemy's status starts from the same amount.
			foreach (Entity enemy in enemiesInRangeOfAttack) {
				damage = Mathf.Max (1,AttacksParameters.CalcDamage (attackConfig, enemy));
				baseStateAmount = attackConfig.StatusAmount;
				stateApplied = AttacksParameters.CalcStatus (attackConfig, enemy);
				initialStateAmount = attackConfig.StatusAmount;
				attackConfig.StatusAmount = baseStateAmount; //if not set, since state amount is modified by calc status
				enemy.receiveDamage (damage, attackConfig.Damage, attackConfig.Element, stateApplied, this.gameObject, attackConfig.SmashOnAttack, Controller != null ? Controller.AttackHitPrefab : null, attackConfig.AttackEvent);
			}
			attackConfig.StatusAmount = initialStateAmount;
		}
	}

	public virtual void getKilled () {
		// The shield is killed first so that the following receiveDamage reaches this entity
		// instead of being absorbed. Passing hp as damage brings HP to exactly 0.
		if (Shield != null && Shield.isAlive ()) {
			Shield.getKilled ();
		}
		receiveDamage(hp, hp, Element.NEUTRAL,null,this.gameObject, false, Controller != null ? Controller.AttackHitPrefab : null);
	}



	/// <summary>
	/// damage is what is subtracted; normalDamage is the baseline used to rate effectiveness in the
	/// popup. While a shield is alive it takes the whole hit, and the controller (which must exist)
	/// is notified when that hit destroys it.
	/// </summary>
	public virtual void receiveDamage(int damage,int normalDamage, Element attackElement, StateData statusSet, GameObject attacker, bool smashed = false, GameObject hitPrefab = null,string attackSoundEvent="") {
		if (isDead ()) {
			return; //Already dead
		}
		if (Shield != null && Shield.isAlive ()) {
			Shield.receiveDamage (damage, normalDamage, attackElement, statusSet, attacker, smashed,hitPrefab,attackSoundEvent);
			if (Shield.isDead ()) {
				controller.onShieldDestroyed ();
			}
			return;
		}
		HP -= damage;
		// A status the entity is immune to is ignored. The red flash is skipped when a status is
		// applied or while another effect is active.
		if (statusSet != null && !statusSet.isImmune(StateImmunity)) {
			manageStatus (statusSet);
			makeHit (hitPrefab, damage, normalDamage,attackElement, true,attackSoundEvent, false);
		} else {
			makeHit (hitPrefab, damage, normalDamage,attackElement, false,attackSoundEvent, stateEffect == null);
		}

		if (isAlive ()) {
			if (Controller != null) {
				Controller.receiveDamage ();
			}
		} else {
			manageDead (smashed);
		}

		// Reflection requires the attacker to carry an Entity. It only answers ranged attacks: the
		// attacker's own damage, calculated against itself, is scaled by ReflectDamagePercentage.
		// For example, 10 at 0.5 returns 5.
		if (attacker != null) {
			Entity hero=attacker.GetComponent<Entity> ();
			Attack heroAttack = hero.AttackConfig;
			int dmg;
			if (heroAttack != null && heroAttack.Type == AttackType.RANGED && ReflectsRangedAttacks) {
				dmg = (int)Mathf.Round (AttacksParameters.CalcDamage (heroAttack, hero) * ReflectDamagePercentage);
				hero.receiveDamage(dmg, (int)Mathf.Round(heroAttack.Damage * ReflectDamagePercentage), hero.attackConfig.Element,
					AttacksParameters.CalcStatus(heroAttack, hero), this.gameObject, heroAttack.SmashOnAttack, Controller != null ? Controller.AttackHitPrefab : null, heroAttack.AttackEvent);
			}
			// Self-inflicted damage never triggers a counter. The attacker's counterAttacking flag
			// stops two counter-capable units from countering each other forever: when B counters
			// A, B is flagged, so A sees the flag and does not answer.
			if (AttackEnabled && HasCounterAttack) {
				if (attacker == this.gameObject) {
					return;
				}
				if (hero != null && !hero.counterAttacking && InRange(hero, true)) {
					dmg = AttacksParameters.CalcDamage (attackConfig, hero);
					counterAttacking = true;
					hero.receiveDamage (dmg, attackConfig.Damage, attackConfig.Element, AttacksParameters.CalcStatus (attackConfig, hero), this.gameObject, attackConfig.SmashOnAttack, Controller != null ? Controller.AttackHitPrefab : null, attackConfig.AttackEvent);
					counterAttacking = false;
					controller.attack ();
				}
			}
		}
	}

	/// <summary>
	/// With no effect active, a new one is created. The same state only resets its duration. A
	/// different state replaces the current one only when CompareStatus ranks it equal or higher;
	/// otherwise the new status is dropped.
	/// </summary>
	protected void manageStatus(StateData statusSet) {
		if (stateEffect == null) {
			stateEffect = StateEffect.CreateEffect (statusSet, this);
			controller.SetState (statusSet);
		} else {
			if (stateEffect.State == statusSet) {
				stateEffect.ResetEffect ();
			} else {
				if (AttacksParameters.CompareStatus (statusSet.AsElement (), stateEffect.State.AsElement ()) >= 0) {
					controller.RemoveState (stateEffect.State);
					stateEffect.EndEffect ();
					stateEffect = StateEffect.CreateEffect (statusSet, this);
					controller.SetState (statusSet);
				}
			}
		}
	}
		


	/// <summary>
	/// Disables the collider and plays the smash or die animation. Without a controller the entity
	/// is destroyed at once. OnEnemyKilled is posted for every entity, not only enemies, and
	/// AttackOnDying units strike one last time.
	/// </summary>
	protected virtual void manageDead(bool smashed) {
		Collider2D collider2d;
		if (collider2d = this.GetComponent<Collider2D> ()) {
			collider2d.enabled = false;
		}
		if (Controller != null) {
			Controller.stopMovement ();
			if (smashed) {
				Controller.onSmashed ();
			} else {
				Controller.die ();
			}
		} else {
			entityEnd ();
		}
		dropResources ();
		if (entityHover != null) {
			entityHover.Disable ();
		}
		NotificationCenterCS.DefaultCenter.PostNotification (this, "OnEnemyKilled");
		if (AttackConfig != null && AttackConfig.AttackOnDying) {
			if (controller != null) {
				controller.attack ();
			}
			makeDamage ();
		}
	}

	protected void makeHit(GameObject hitPrefab, int damage, int normalDamage, Element element, bool effectApplied, string attackSoundEvent, bool turnRed = true) {
		if (attackSoundEvent != string.Empty) {
			// The sound plays at the camera position, not at the entity's position.
			FMODUnity.RuntimeManager.PlayOneShot (attackSoundEvent, Camera.main.transform.position);
		}
		Vector3 hitPosition;
		if (hitPrefab != null) {
			// The hit prefab must carry an AudioSource; its volume comes from the "sfx"
			// preference, with a default of 1. The particle is placed within ±0.5 of the entity on
			// x and y, follows it as a child, and is destroyed after 2 s.
			GameObject hitParticle = (GameObject)Instantiate (hitPrefab);
			AudioSource audioSource = hitParticle.GetComponent<AudioSource> ();
			audioSource.volume = PlayerPrefs.GetFloat ("sfx", 1);
			audioSource.Play ();
			hitParticle.transform.position = transform.position + new Vector3 (Random.value - 0.5f, Random.value - 0.5f);
			hitParticle.transform.SetParent (this.transform);
			hitPosition = hitParticle.transform.position;
			Destroy (hitParticle, 2f);
		} else {
			hitPosition = this.transform.position;
		}



		DamagePopup newDamage = DamagePopup.GetNormalDamageInstance ();
		newDamage.Damage = damage;
		newDamage.DmgElement = element;
		newDamage.DmgPosition = (Vector2)hitPosition;
		newDamage.StatusApplied = effectApplied;
		newDamage.Entity = this;
		// Rates the hit as 1 (effective), -1 (ineffective) or 0. For example, if the two
		// percentages were 1.5 and 0.5 and normalDamage were 10, damage of 15 or more would give
		// 1, damage of 5 or less would give -1, and anything between would give 0.
		newDamage.Effectiveness = (short)(damage >= normalDamage * AttacksParameters.Instance.EffectiveAttackPercentage ? 1 : (damage <= normalDamage * AttacksParameters.Instance.UneffectiveAttackPercentage ? -1 : 0));
		newDamage.Bad = !IsEnemy;
		newDamage.Initialize ();
		SpriteRenderer[] srs = rootObject.GetComponentsInChildren<SpriteRenderer>();
		// alreadyHit stops flashes from stacking. Each renderer flashes red for 0.2 s and back,
		// and any one tween finishing clears the flag.
		if (!alreadyHit && turnRed) {
			foreach(SpriteRenderer sr in srs){
				sr.DOColor (Color.red, 0.2f).SetLoops (2, LoopType.Yoyo).OnComplete (delegate {
					alreadyHit = false;
				});
			}
			alreadyHit = true;
		}
		// Game-wide hit pause happens for hits on enemies and for any fatal hit.
		if (IsEnemy || isDead ()) {
			GameManager.Instance.SleepOnPositiveHit (this);
		}

	}

	/// <summary>
	/// Alive and dead depend only on hp, so hp of exactly 0 counts as dead.
	/// </summary>
	public bool isAlive() {
		return hp > 0;
	}
	public bool isDead() {
		return hp <= 0;
	}

	public virtual void entityEnd() {
		// The health bar is a separate object, so it is destroyed explicitly alongside this one.
		if (healthBar != null) {
			Destroy (healthBar.gameObject);
		}
		Destroy (this.gameObject);
	}

	protected void dropResources() {
		// Runs once per entity and only for enemies. For example, a drop percentage of 30 gives a
		// 30% chance to drop at all, and doubleDropPerc sets the chance of two drops. Each drop
		// walks the cumulative DropPercentage values against the same probability roll. With
		// entries 0.2 and 0.5, a roll of 0.6 passes 0.2 and stops at 0.7, picking the second
		// entry. Both drops of a double drop therefore pick the same entry, and rolls above the
		// total drop nothing. The zombie drop does not depend on the drop chance.
		if (IsEnemy && !dropDropped) {
			dropDropped = true;
			float probability = Random.value;
			float toDropChance = Random.value;
			float accumulatedPercentage = 0;
			int dropPercentage = GameProgress.getGameProgress ().calcDropPercentage ();
			int doubleDropPerc = GameProgress.getGameProgress ().calcMultiDropPercentage ();
			int dropCount = (Random.value * 100 < doubleDropPerc ? 2 : 1);
			if (toDropChance * 100 < dropPercentage) {
				for (int i = 0; i < dropCount; i++) {
					foreach (ResourceDropDetail rd in ResourcesDropped) {
						accumulatedPercentage += rd.DropPercentage;
						if (probability < accumulatedPercentage) {
							rd.ResourceDropped.ResourceRelated.makeDropable (this);
							break;
						}
					}
					accumulatedPercentage = 0;
				}
			}
			if (ZombieDropped != null) {
				GameManager.Instance.ZombieDroppedInGamePrefab.makeDropable (this);
			}
		}
	}

	public Vector3 getFootstepPosition() {
		return Controller.getFootstepPosition ();
	}

	// Entity list
	public static List<Entity>  findAllZombies () {
		// Scans the whole scene on each call and keeps live entities of the non-enemy side that
		// have not reached the end.
		Entity[] allEntities = FindObjectsOfType<Entity> ();
		List <Entity> entityList = new List<Entity> ();
		foreach (Entity entity in allEntities) {
			if (!entity.IsEnemy && entity.isAlive () && !entity.EndReached) {
				entityList.Add (entity);
			}
		}
		return entityList;
	}

	public static List<Entity> findAllHumans () {
		// Scene-wide scan for live entities with IsEnemy set.
		Entity[] allEntities = FindObjectsOfType<Entity> ();
		List <Entity> entityList = new List<Entity> ();
		foreach (Entity entity in allEntities) {
			if (entity.IsEnemy && entity.isAlive ()) {
				entityList.Add (entity);
			}
		}
		return entityList;
	}

	public static int calcHumansWeight() {
		int totalWeight = 0;
		// Sums the Weight of the entities that findAllHumans returns.
		findAllHumans ().ForEach (delegate(Entity human) {
			totalWeight += human.Weight;
		});
		return totalWeight;
	}

	public bool areEnemiesInRange() {
		// Single mode checks that the cached target is not dead; multi mode trusts the list count
		// from the last scan.
		if (SingleEnemy) {
			return enemyInRange != null && !enemyInRange.isDead ();
		} else {
			return enemiesInRange.Count > 0;
		}
	}

	public virtual void CalcCellsInRange(bool ofAttack = false) {
		// Fills the chosen list in place from the current cell and direction; it needs
		// CurrentFloorTile to be set.
		AttackConfig.SetCellsInRange (ofAttack ? this.cellsInAttackRange : this.cellsInRange, CurrentCell, IsGoingRight, ofAttack);
	}

	/// <summary>
	/// Range means membership of the entity's current cell in the cached cell list, not distance.
	/// </summary>
	public virtual bool InRange(Entity entity, bool ofAttack = false) {
		Vector2 attPos = entity.transform.position;
		if (!entity.IsTargetable) {
			return false;
		}
		return ofAttack ? cellsInAttackRange.Contains (entity.CurrentCell) : cellsInRange.Contains (entity.CurrentCell);
	}

	/// <summary>
	/// Keeps only attack targets on the sub line holding the most of them. Ties go to the sub line
	/// that reached the top count first in list order, because only a strictly greater count
	/// replaces it. For example, sub lines [1,0,0,1] select 0. Removal runs backwards so RemoveAt
	/// does not shift entries not yet visited, and an empty list leaves nothing to remove.
	/// </summary>
	private void ReduceIfSingleSubLineRange() {
		if (this.AttackConfig.SingleSubLineRange) {
			Dictionary <int,int> entitiesEachSubLine = new Dictionary<int, int> ();
			int subLine = -1;
			int maxEntities = -1;
			int count;
			foreach (Entity enemyInRangeOfAttack in this.enemiesInRangeOfAttack) {
				if (entitiesEachSubLine.ContainsKey (enemyInRangeOfAttack.CurrentSubLine)) {
					entitiesEachSubLine [enemyInRangeOfAttack.CurrentSubLine] = count = entitiesEachSubLine [enemyInRangeOfAttack.CurrentSubLine] + 1;
				} else {
					entitiesEachSubLine.Add (enemyInRangeOfAttack.CurrentSubLine, count=1);
				}
				if (count > maxEntities) {
					subLine = enemyInRangeOfAttack.CurrentSubLine;
					maxEntities = count;
				}
			}
			for (int i = this.enemiesInRangeOfAttack.Count - 1; i >= 0; i--) {
				Entity enemyInRangeOfAttack = this.enemiesInRangeOfAttack [i]; 
				if (enemyInRangeOfAttack.CurrentSubLine != subLine) {
					enemiesInRangeOfAttack.RemoveAt (i);
				}
			}
		}
	}

	/// <summary>
	/// Scene-wide scan by cell membership that excludes this entity. There is no side check, so
	/// allies in range are included.
	/// </summary>
	public List<Entity> getAllEntitiesInRange(bool ofAttack = false) {
		Entity[] objs = Object.FindObjectsOfType<Entity> ();
		List<Entity> entities = new List<Entity> ();
		foreach (Entity obj in objs) {
			if (obj.IsTargetable && obj.isAlive() && obj != this && InRange(obj, ofAttack)) {
				entities.Add (obj);
			}
		}
		return entities;
	}

	public float getDistanceToEntity(Entity entity) {
		Vector2 entityPos = entity.transform.position;
		// The target's x is shifted by the perspective offset between the two lines before the 2D
		// distance is taken.
		return Vector2.Distance (entityPos + Vector2.right * Line.calcPerspectiveOffset(this.CurrentLine, entity.CurrentLine), (Vector2)this.transform.position);
	}
}
