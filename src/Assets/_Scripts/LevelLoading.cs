/*
 * Builds the selected level's board when the scene starts and announces when it is ready. Start
 * activates the level data panel and defers LateStart. LateStart paints every floor tile from a
 * weighted random tile set and spawns the enemies of each cell and the multi-line enemies. It also
 * collects kill targets and kill-order groups for GameObjectivesController, starts the zone's FMOD
 * music and posts OnEnemiesLoaded. The music parameter methods below act on the event instance
 * that LateStart creates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using FMOD.Studio;

public class LevelLoading : MonoBehaviour {
    [SerializeField]
    private LevelData levelSelected;
	[SerializeField]
	private LevelDataController levelDataController;
	[SerializeField]
	private FinishedGameController finishedGameController;
	[SerializeField]
	private List<Line> gameLines;
	private GameObjectivesController objectivesController;
	[SerializeField]
	private Transform multiLineTransform;
	private String gameMusicName;
	[SerializeField][FMODUnity.EventRef]
	private string levelsEvent;
	[SerializeField][FMODUnity.EventRef]
	private string bossEvent;
	private FMOD.Studio.EventInstance gameMusicEventInstance;

    /// <summary>
    /// Loaded lazily: when no level is assigned in the inspector, the name stored under the
    /// LevelSelected preference (Level01 if unset) is loaded from Resources/Levels and cached.
    /// </summary>
    public LevelData LevelSelected {
        get{ 
            if (levelSelected == null) {
                string levelSelectedName = PlayerPrefs.GetString ("LevelSelected", "Level01");
                levelSelected = Resources.Load<LevelData> ("Levels/" + levelSelectedName);
            }
            return levelSelected;
        }
    }

    private static LevelLoading instance;
    /// <summary>
    /// Found by scene search and cached once found.
    /// </summary>
    public static LevelLoading Instance {
        get {
            if(instance == null){
                instance = FindObjectOfType<LevelLoading>();
            }
            return instance;
        }
    }

	private bool levelLoaded;
	public bool LevelLoaded {
		get {
			return levelLoaded;
		}
	}

	void Start(){
		levelDataController.gameObject.SetActive (true);
		// LateStart runs in a later frame, which gives other objects, including the panel
		// activated above, time to run Start and subscribe before OnEnemiesLoaded is posted.
		Invoke ("LateStart", .01f);
	}

	void LateStart(){
		objectivesController = FindObjectOfType<GameObjectivesController> ();
		this.levelDataController.LevelDataTxt = LevelSelected.LevelZone + " - " + LevelSelected.LevelNumber;
		finishedGameController.LevelDataTxt = LevelSelected.LevelZone + " - " + LevelSelected.LevelNumber;
		var _Lines = new List<Line>(FindObjectsOfType<Line>());
		// Scene lines are sorted by LineNumber so that index i pairs with level line i. The scene
		// needs at least as many lines as the level data has.
		_Lines.Sort(delegate(Line x, Line y) {
			return x.LineNumber - y.LineNumber;
		});
		Line currentLine;
		List<Objective> objectives = LevelSelected.Objectives;
		// Sorts and cleans the level's own objective list in place; this same list is what
		// GameObjectivesController receives.
		objectives.Sort ();
		List<TileData> possibleTiles = LevelSelected.PossibleTiles;
		objectives.ForEach (delegate(Objective obj) {
			obj.clean();
		});
		Objective killTargetsObjective = objectives.Find (obj => obj.Type == ObjectiveType.KILL_TARGETS);
		Objective destroyOrderObjective = objectives.Find (obj => obj.Type == ObjectiveType.DESTROY_ORDER);
		
		int nroLines = LevelSelected.Lines.Count;
		int nroCells = LevelSelected.Lines [0].Cells.Count; //Necesito la misma cantidad de celdas en cada linea

		int nroTiles = _Lines [0].Tiles.Count;
		// possibleTiles must hold at least one entry, or this index throws.
		TileData currentTileData = possibleTiles [0];
		LevelLayout.LineData currentLineData;
		LevelLayout.CellData currentCellData;
		FloorTile floorTile;
		LevelLayout.MultiLineEnemy currentMultiLineEnemy;
		EntityComposite newEntityComposite;
		int nroMultiLineEnemies = LevelSelected.EnemiesMultiLine.Count;
		List<Entity> targetSpawned = new List<Entity>();
		Dictionary<int, List<Entity>> targetOrder = new Dictionary<int, List<Entity>> ();
		objectivesController.objectives = objectives;
		int leastPriority = 0;
		// leastPriority ends one above the highest AppereancePriority. Each tile's weight is
		// leastPriority minus its priority, so lower numbers appear more often and the highest
		// priority gets weight 1.
		possibleTiles.ForEach (delegate(TileData obj) {
			if(obj.AppereancePriority +1 > leastPriority){
				leastPriority = obj.AppereancePriority + 1;
			}
		});

		int summedPriority = 0;
		possibleTiles.ForEach(delegate(TileData obj) {
			summedPriority += leastPriority - obj.AppereancePriority;
		});

		int random, priorityToSum, iterator;

		// Seteo los tiles
		for (int lineNro = 0; lineNro < nroLines; lineNro++) {
			currentLine = _Lines[lineNro];
			currentLineData = LevelSelected.Lines[lineNro];
			// Looping for DATA in the current line
			for (int tileNro = 0; tileNro < nroTiles; tileNro++) {
				floorTile = currentLine.Tiles[tileNro];
				// Weighted pick: with priorities 0 and 2, leastPriority is 3, the weights are 3
				// and 1 and summedPriority is 4. A random value of 0 to 2 stops at the first tile,
				// and a 3 needs the second.
				random = UnityEngine.Random.Range(0, summedPriority);
				priorityToSum = iterator = 0;
				while (random >= priorityToSum) {
					priorityToSum += leastPriority - possibleTiles[iterator].AppereancePriority;
					currentTileData = possibleTiles[iterator];
					iterator++;
				}
				// Tiles numbered 1 to nroCells take the sprite for their cell's floor type;
				// others, such as number 0, get the tile set's plain sprite.
				if (floorTile.TileNumber > 0 && floorTile.TileNumber <= nroCells) {

					currentCellData = currentLineData.Cells[floorTile.TileNumber - 1];
					floorTile.Sprite = (currentTileData.getSpriteByType(currentCellData.FloorType));
					floorTile.FloorType = currentCellData.FloorType;
				}
				else {
					floorTile.Sprite = (currentTileData.TileSprite);
				}
			}
		}
		
		float ratioProportion = CameraUtil.RatioProportionToRefRatio ();
		List<LevelLayout.LineData> linesToCreate;
		// Procedural levels spawn from generated lines, but counts and floor types still come from
		// LevelSelected.Lines, so the generated list must be at least that large.
		if (LevelSelected.IsProcedural) {
			linesToCreate = new LevelGenerator (LevelSelected).GenerateLevel ();
		} else {
			linesToCreate = LevelSelected.Lines;
		}
		// Recorro las lineas
		for (int lineNro = 0; lineNro < nroLines; lineNro++) {
			currentLineData = linesToCreate [lineNro];
			// Recorro las celdas en esa lineas
			for (int cellNro = 0; cellNro < nroCells; cellNro++) {
				currentCellData = currentLineData.Cells [cellNro];

				// Si hay una tropa en esa celda aparecera
				if (currentCellData.Enemy != null) {
					Entity newEntity = _Lines [lineNro].spawnEnemyInCell (currentCellData.Enemy, cellNro + 1, this.getCellSize ());
					if (newEntity is IPoolUser || newEntity.Controller is IPoolUser) {
						// When both the entity and its controller are pool users, only the
						// entity's pool is initialized.
						IPoolUser poolUser = (newEntity is IPoolUser) ? (IPoolUser)newEntity : (IPoolUser)newEntity.Controller;
						poolUser.InitializePool ();
					}
					if (killTargetsObjective != null && currentCellData.IsTarget) {
						targetSpawned.Add (newEntity);
						TargetIndicator indicator = newEntity.GetComponentInChildren<TargetIndicator> ();
						if (indicator != null) {
							indicator.Show ();
						}
					}

					if (destroyOrderObjective != null && currentCellData.KillOrder > 0) {
						// Several cells may share a KillOrder; for example, two cells with
						// KillOrder 2 go into one list under key 2.
						if (!targetOrder.ContainsKey (currentCellData.KillOrder)) {
							targetOrder.Add (currentCellData.KillOrder, new List<Entity> ());
						}
						targetOrder [currentCellData.KillOrder].Add (newEntity);
					}
					
					// Seteo los valores que uso si la tropa es un
					// Synchronized, ya que no me gusta hacer otro
					// prefab de el mismo enemigo solo para 
					// cambiarles los valores, aunque si lo hago
					// no me haria falta los if's
					if (newEntity is SynchronizedAttackEntity) {
						SynchronizedAttackEntity syncEntity = (SynchronizedAttackEntity)newEntity;
						syncEntity.WaitingTime = currentCellData.WaitingTime;
						// A null pattern in the cell keeps the prefab's own pattern.
						syncEntity.AttackPatern = currentCellData.AttackPatern == null ? syncEntity.AttackPatern : currentCellData.AttackPatern;
					}
					// Seteo los atributos del recurso que soltara la tropa
					if (currentCellData.ZombieDropped != null && currentCellData.ZombieDropped.EntityDataRelated != null) {
						newEntity.ZombieDropped = currentCellData.ZombieDropped;
						// The cell's zombie drop replaces the entity's other resources, and its
						// floor tile is flagged through MakeFlag.
						newEntity.ResourcesDropped.Clear ();
						newEntity.CurrentFloorTile.MakeFlag (newEntity);
					}
				}
			}
		}
		
		for (int multiLineEnemyNro = 0; multiLineEnemyNro < nroMultiLineEnemies; multiLineEnemyNro++) {
			currentMultiLineEnemy = LevelSelected.EnemiesMultiLine [multiLineEnemyNro];
			newEntityComposite = this.spawnEnemyMultiLine (currentMultiLineEnemy);
			// Multi-line enemies can be kill targets but never join a kill-order group.
			if (killTargetsObjective != null && currentMultiLineEnemy.IsTarget) {
				targetSpawned.Add (newEntityComposite);
			}
		}
		switch (LevelSelected.LevelZone){
		case KeyRegionName.GUERRILLA:
			if (LevelSelected.IsBossLevel) {
				gameMusicName = bossEvent;
			} else {
				gameMusicName = levelsEvent;
			}
			break;
		case KeyRegionName.ROBOTS:
			gameMusicName = String.Empty;
			break;
		case KeyRegionName.CLANS:
			gameMusicName = String.Empty;
			break;
		}
		if (gameMusicName != String.Empty) {
			gameMusicEventInstance = FMODUnity.RuntimeManager.CreateInstance (gameMusicName);
			if (!LevelSelected.IsBossLevel) {
				// Nivel maps the level number onto 0 to 7 across 75 levels, so level 15 gives 1.4;
				// LevelNumber must parse as a number. 50 and 120 are the full values that the
				// update methods below scale from.
				gameMusicEventInstance.setParameterValue ("Nivel", float.Parse (LevelSelected.LevelNumber) / 75f * 7f);
				gameMusicEventInstance.setParameterValue ("Tropasfaltantes", 50);
				gameMusicEventInstance.setParameterValue ("Tiempofaltante", 120);
			}
			gameMusicEventInstance.start ();
		}
		// Targets reach the objectives controller and levelLoaded is set before the notification,
		// so observers of OnEnemiesLoaded see a finished level.
		objectivesController.OnEnemiesLoaded (targetSpawned, targetOrder);
		levelLoaded = true;
		NotificationCenterCS.DefaultCenter.PostNotification (this, "OnEnemiesLoaded");
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public EntityComposite spawnEnemyMultiLine(LevelLayout.MultiLineEnemy currentMultiLineEnemy){
		EntityComposite newEntity = Instantiate(currentMultiLineEnemy.Enemy);
		newEntity.transform.SetParent(multiLineTransform);
		float ratioProportion = CameraUtil.RatioProportionToRefRatio ();
		newEntity.transform.localScale = new Vector3(ratioProportion,1,1);
		// x is the scaled first-cell offset plus whole cells; for example, CellNumber 3, cell
		// width 2, ratio 1 and offset (0.5, 0) give 4.5. y is the serialized gameLines entry's
		// height, indexed from LineNumber 1.
		newEntity.transform.position = (Vector3)currentMultiLineEnemy.FirstCellOffset * ratioProportion + new Vector3((currentMultiLineEnemy.CellNumber-1)*levelSelected.CellSize.x * ratioProportion,gameLines[currentMultiLineEnemy.LineNumber-1].transform.position.y,0); 
		foreach(EntityPart part in newEntity.entityParts){
			// Each part sits on its own line but at the enemy's cell number; OnCellChanged with a
			// null previous cell marks its first placement.
			part.CurrentLine = gameLines[part.CurrentLineNro - 1];
			part.CurrentFloorTile = part.CurrentLine.getTileByNumber(currentMultiLineEnemy.CellNumber);
			part.OnCellChanged(null, part.CurrentFloorTile.AsCell);
		}
		return newEntity;
	}

	/// <summary>
	/// Gets the size of the cell.
	/// </summary>
	/// <returns>The cell size.</returns>
	public Vector2 getCellSize(){
		return LevelSelected.CellSize;
	}

	public void StopMusic(){
		gameMusicEventInstance.stop (FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
	}

	public void UpdateEnemiesRemaining(float percentage){
		// A percentage of 1 restores the starting value of 50, and 0.5 gives 25;
		// UpdateTimeRemaining works the same way against 120.
		gameMusicEventInstance.setParameterValue ("Tropasfaltantes", percentage  * 50);
	}

	public void UpdateTimeRemaining(float percentage){
		gameMusicEventInstance.setParameterValue ("Tiempofaltante", percentage  * 120);
	}
}
