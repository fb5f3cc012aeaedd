/*
 * Boss enemy that hops between lines and, each time it loses a fifth of its health, leaps away,
 * destroys the line it stood on and crashes down, preferring a cell that holds an opposing unit.
 * Two coroutines started in Start trigger ordinary moves: ChangePosition picks a cell through
 * getEmptyCell and hands the move to BossController, and OnJumpFinished ends it. receiveDamage
 * starts the deadly jump, which schedules startDeadlyFall by name, and OnDeadlyFall fires
 * explosiveAttack once. While isChangingLine or isMakingDeadlyFall is set, targeting, encounters
 * and new moves are blocked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuerrillaBoss : MultiAttackEntity {

	[SerializeField]
	private float jumpWaitingTimeMin = 15;
	[SerializeField]
	private float jumpWaitingTimeMax = 30;
	[SerializeField]
	private int jumpCellRegionWidth = 4;
	public Attack explosiveAttack;
	public bool goToLinesWithEnemiesOnly;
	public float timeInAirUntilDeadlyFall;
	private bool isReadyToAttack = false;
	private bool isChangingLine = false;
	private bool isMakingDeadlyFall = false;
	private float totalTimeUntilNextDeadlyJump = 0f;

	public GuerrillaBossController BossController {
		get {
			return Controller as GuerrillaBossController;
		}
	}

	public bool IsChangingLine {
		get {
			return isChangingLine;
		}
	}

	public bool IsMakingDeadlyFall {
		get {
			return isMakingDeadlyFall;
		}
	}
	
	/// <summary>
	/// While either flag is set the getter reports the boss as untargetable whatever the base
	/// holds; the setter still writes to the base, so that value applies again once both flags
	/// clear.
	/// </summary>
	public override bool IsTargetable {
		get {
			return base.IsTargetable && !isMakingDeadlyFall && !isChangingLine;
		}
		set {
			base.IsTargetable = value;
		}
	}

	protected override void Start() {
		base.Start ();
		StartCoroutine (ChangePositionPeriodically ());
		if (goToLinesWithEnemiesOnly) {
			StartCoroutine (ChangePositionWhenNoEnemyInLine ());
		}
		// Invoke finds readyAttack by name, so renaming that controller method silently stops this
		// call.
		BossController.Invoke ("readyAttack", PIT_FALL_DELAY);
	}

	public override void manageEncounter ()
	{
		if (!IsChangingLine && !IsMakingDeadlyFall) {
			base.manageEncounter ();
		}
	}

	IEnumerator ChangePositionPeriodically() {
		while (isAlive ()) {
			yield return new WaitForSeconds (UnityEngine.Random.Range (jumpWaitingTimeMin, jumpWaitingTimeMax));
			ChangePosition ();
		}
	}

	/// <summary>
	/// Polls at random intervals under half a second; ChangePosition's flag check stops repeated
	/// polls from starting a second move.
	/// </summary>
	IEnumerator ChangePositionWhenNoEnemyInLine () {
		while (isAlive ()) {
			yield return new WaitForSeconds (UnityEngine.Random.value * 0.5f);
			if (CurrentLine != null && CurrentLine.getEntitiesOnLine(true, false).Count <= 0) {
				ChangePosition();	
			}
		}
	}

	public void ChangePosition () {
		if (isChangingLine || IsMakingDeadlyFall) {
			return;
		}

		Line newLine;
		int cellIndex;
		this.getEmptyCell (out newLine, out cellIndex);

		if (newLine != null) {
			isChangingLine = true;
			isReadyToAttack = false;
			if (SingleEnemy) {
				enemyInRange = null;
			} else {
				enemiesInRange.Clear ();
			}
			BossController.moveToCell (newLine, cellIndex);
		}
	}

	/// <summary>
	/// Tries the other lines in random order and drops each after one attempt; line stays null and
	/// cell stays -1 if no empty cell is found, and ChangePosition then does nothing.
	/// </summary>
	public void getEmptyCell (out Line line, out int cell) {
		line = null;
		cell = -1;
		List<Line> allLines = Line.getAllLines (true);
		allLines.Remove (CurrentLine);

		bool isAnyLineAvailable = false;

		// With no other line, the current one is reused and isAnyLineAvailable waives the
		// enemies-only filter.
		if (allLines.Count == 0) {
			allLines.Add(CurrentLine);
			isAnyLineAvailable = true;
		}

		bool emptyCellFound = false;

		while (!emptyCellFound && allLines.Count > 0) {
			int random = UnityEngine.Random.Range(0, allLines.Count);
			Line newLine = allLines[random];

			if (goToLinesWithEnemiesOnly && newLine.getEntitiesOnLine(true, false).Count <= 0 && !isAnyLineAvailable) {
				allLines.Remove(newLine);
				continue;
			}

			List<Cell> cellsInLine = newLine.getCellsInLine(0f);
			int numCells = cellsInLine.Count;
			List<int> cellsIndexShuffled = new List<int>(numCells);
			// Candidates are the last jumpCellRegionWidth indices: with 10 cells and a width of 4
			// they are 9, 8, 7 and 6, shuffled so the landing cell varies.
			for (int i = 0; i < jumpCellRegionWidth; i++) {
				cellsIndexShuffled.Add(numCells - 1 - i);
			}
			ArrayUtils.Shuffle(cellsIndexShuffled);

			foreach (int indexCell in cellsIndexShuffled) {
				if (cellsInLine[indexCell].Entities.Count <= 0) {
					emptyCellFound = true;
					line = newLine;
					cell = indexCell;
					break;
				}
			}
			
			allLines.Remove(newLine);
		}
	}

	public void OnJumpFinished() {
		isChangingLine = false;
		BossController.readyAttack ();
	}

	public void startDeadlyJump () {
		transform.SetParent (null);

		Line lineToDestroy = CurrentLine;
		CurrentLine = null;
		List<Entity> dyingEntities = new List<Entity> ();
		dyingEntities.Add (this);
		lineToDestroy.DestroyLine (dyingEntities);

		BossController.startDeadJump();
		// The flag set next keeps moves, encounters and targeting off until OnDeadlyFall clears
		// it.
		Invoke ("startDeadlyFall", timeInAirUntilDeadlyFall);
		isMakingDeadlyFall = true;
		isReadyToAttack = false;
	}

	public void startDeadlyFall () {
		Line line;
		int cell;
		
		// The controller's JumpTime is passed as the look-ahead for getCellsInLine; if no opposing
		// unit is found, the boss falls onto an empty cell instead.
		this.getFilledCell(out line, out cell, BossController.JumpTime);
		
		if (line != null) {
		   BossController.makeDeadFall(line, cell);
		}
		else {
		   this.getEmptyCell(out line, out cell);
		   BossController.makeDeadFall(line, cell);
		}
		
		if (SingleEnemy) {
			enemyInRange = null;
		} else {
		   enemiesInRange.Clear ();
		}
	}

	/// <summary>
	/// Visits every other line that has entities and keeps the highest cell index holding an entity
	/// whose IsEnemy differs from the boss's. Because cell carries over between lines, later lines
	/// only count above the best so far: if line A yields cell 3, line B counts only from 4 up, and
	/// a tie keeps A.
	/// </summary>
	public void getFilledCell (out Line line, out int cell, float predictMovementTime = 0f) {
		line = null;
		cell = -1;
		List<Line> allLines = Line.getAllLines (true);
		allLines.Remove (CurrentLine);

		while (allLines.Count > 0) {
			Line newLine = allLines[UnityEngine.Random.Range(0, allLines.Count)];

			if (newLine.getEntitiesOnLine(true, false).Count <= 0) {
				allLines.Remove(newLine);
				continue;
			}

			List<Cell> cellsInLine = newLine.getCellsInLine(predictMovementTime);
			int numCells = cellsInLine.Count;
			for (int i = numCells - 1; i >= 0; i--) {
				if (cell < 0 || i > cell) {
					if (cellsInLine[i].Entities.Count > 0) {
						if (cellsInLine[i].Entities.Find(obj => obj.IsEnemy != IsEnemy) != null) {
							line = newLine;
							cell = i;
							break;
						}
					}
				}
			}
			
			allLines.Remove(newLine);
		}
	}

	public void OnDeadlyFall() {
		isMakingDeadlyFall = false;

		Attack previousAttackConfig = AttackConfig;
		MultiAttackEntity.AttackDetail highDmgAttackDetail = new MultiAttackEntity.AttackDetail ();
		highDmgAttackDetail.priority = 10;
		highDmgAttackDetail.attack = explosiveAttack;

		AddAttackDetail (highDmgAttackDetail);
		AttackConfig = explosiveAttack;

		UpdateCellsInRange ();
		UpdateEnemiesInRange (true);
		makeDamage ();
		
		// UpdateEnemiesInRange may have switched AttackConfig, so RemoveAttack takes either path;
		// the previous config is restored afterwards because RemoveCurrentAttack leaves
		// AttackConfig null.
		RemoveAttack (explosiveAttack);
		AttackConfig = previousAttackConfig;
		BossController.readyAttack ();
	}

	/// <summary>
	/// The controller plays the smashed or normal death, and entityEnd runs here only when there is
	/// no controller; resources drop in every case.
	/// </summary>
	protected override void manageDead (bool smashed)
	{
		Collider2D collider2d = GetComponent<Collider2D>();
		if ((collider2d))
			collider2d.enabled = false;

		if (Controller != null) {
			if (smashed) {
				Controller.onSmashed();
			} else {
				Controller.die();
			}
		} else {
			entityEnd ();
		}

		this.dropResources ();
	}

	/// <summary>
	/// Replaces the base ending without calling it.
	/// </summary>
	public override void entityEnd ()
	{
		if (healthBar != null) {
			Destroy (healthBar.gameObject);
		}

		NotificationCenterCS.DefaultCenter.PostNotification(this, "OnEnemyKilled");
	}

	public void setAttackReady(bool value = true){
		isReadyToAttack = value;
	}


	/// <summary>
	/// HP is bucketed into fifths before and after the hit, and a deadly jump starts when the
	/// bucket drops while the boss is alive, except a drop from full (5) to 4. With MaxHP 100:
	/// 100→85 gives 5→4, no jump; 85→75 gives 4→3, jump; 100→50 gives 5→2, jump.
	/// </summary>
	public override void receiveDamage(int damage, int normalDamage, Element attackElement, StateData statusSet, GameObject attacker, bool smashed, GameObject hitPrefab, string attackSoundEvent) {
		short prevHPProgress = (short)((float)HP / MaxHP * 5);
		base.receiveDamage (damage, normalDamage, attackElement, statusSet, attacker, smashed, hitPrefab, attackSoundEvent);
		short newHPProgress = (short)((float)HP / MaxHP * 5);
		if (newHPProgress < prevHPProgress && isAlive ()) {
			if (prevHPProgress != 5 || newHPProgress < 4) {
				startDeadlyJump();
			}
		}
	}
}
