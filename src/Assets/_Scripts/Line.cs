using System.Collections.Generic;
using System.Collections;
using System;
using System.Linq;
using UnityEngine;
using DG.Tweening;

public class Line : MonoBehaviour {

	public int zCounter;

	private const float TAN30 = 0.54f;

	[SerializeField]
	private int lineNumber;
	[SerializeField]
	private Transform spawnPoint;
	[SerializeField]
	private Transform endPointRight;
	[SerializeField]
	private Transform endPointLeft;
	[SerializeField]
	private float screenPosY;
    [SerializeField]
    private List<FloorTile> tiles = new List<FloorTile>();

	private bool canDeployNormally = true;
	private bool active = true;

	// Cache rapido de entidades en la linea
	private List<Entity> allLivingEntities;
	private List<Entity> allLivingZombies;
	private List<Entity> allLivingHumans;

	public const float ENTITY_CHECK_WAITING_TIME = 0.03f;

	public int LineNumber { get{ return lineNumber; } set{ lineNumber = value; } 
	} 
	public Transform SpawnPoint {
		get {
			return spawnPoint;
		}
		set {
			spawnPoint = value;
		}
	}
	public Transform EndPointRight {
		get {
			return endPointRight;
		}
		set {
			endPointRight = value;
		}
	}
	public Transform EndPointLeft {
		get {
			return endPointLeft;
		}
		set {
			endPointLeft = value;
		}
	}
	public List<FloorTile> Tiles {
		get {
			return this.tiles;
		}
	}

	public bool CanDeployNormally {
		get {
			return canDeployNormally;
		}
	}

	public bool Active {
		get {
			return active;
		}
	}

	public void Start(){
		StartCoroutine (this.checkForEntitiesPeriodically ());
	}
	/// <summary>
	/// Corutina que trackea las entidades en la linea, con ella dentro a cada X segundos el numero actual de entidades en linea
	/// </summary>
	/// <returns>The for entities periodically.</returns>
	private IEnumerator checkForEntitiesPeriodically(){
		while (this != null) {
			allLivingEntities = new List<Entity>(GameManager.Instance.AllLivingEntities).FindAll (entity => entity.isOnSameLine (this));
			allLivingZombies = new List<Entity>(GameManager.Instance.AllLivingZombies).FindAll (zombie => zombie.isOnSameLine (this));
			allLivingHumans = new List<Entity>(GameManager.Instance.AllLivingHumans).FindAll (human => human.isOnSameLine (this));

			yield return new WaitForSeconds (ENTITY_CHECK_WAITING_TIME * (1 + UnityEngine.Random.value));
		}
	}

	public Entity spawnEnemyInCell(Entity entityPrefab, int cellNumber, Vector2 cellSize){
		Entity newEntity = Instantiate<Entity> (entityPrefab);
		newEntity.PrefabName = entityPrefab.name; // parche para q no aparezca Spawning + prefab para encarar el bixo

		newEntity.CurrentLine = this;
		newEntity.CurrentFloorTile = Tiles.Find (tile => tile.TileNumber == cellNumber);
		newEntity.transform.SetParent (newEntity.CurrentFloorTile.transform);
		const float cellDisplacementPercentaje = 0.1f;
		newEntity.transform.position = new Vector3(
			newEntity.CurrentFloorTile.GetComponent<Collider2D>().bounds.center.x + (cellSize.x * cellDisplacementPercentaje),
			this.SpawnPoint.position.y,
			700 - 100 * this.LineNumber + (entityPrefab.tag == "FloorTrap" ? 1 : 0));

		NotificationCenterCS.DefaultCenter.PostNotification(newEntity, "OnEntityCellChanged", new Hashtable{
			{"NewCell", 
				newEntity.CurrentFloorTile.AsCell}, 
			{"PrevCell",
				null}
		});

		return newEntity;
	}

	public Entity spawnEnemyInCell(Entity entityPrefab, int cellNumber, Vector2 offset,Vector2 cellSize){
		Entity newEntity = Instantiate<Entity> (entityPrefab);
		newEntity.PrefabName = entityPrefab.name; // parche para q no aparezca Spawning + prefab para encarar el bixo
		newEntity.transform.SetParent (this.transform);
		newEntity.CurrentLine = this;
		newEntity.transform.position = calcEnemyPosition (this, cellNumber, offset, cellSize);

		return newEntity;
	}

	public override bool Equals (object o)
	{
		if (o == null)
			return this.LineNumber == -1;
		return this.LineNumber == ((Line)o).LineNumber;
	}

	public override int GetHashCode (){
		return this.LineNumber;
	}

	/// <summary>
	/// Gets the entities on line, con las banderas mencionadas los retorna
	/// </summary>
	/// <returns>The entities on line.</returns>
	/// <param name="getZombies">If set to <c>true</c> get zombies.</param>
	/// <param name="getHumans">If set to <c>true</c> get enemies.</param>
	public List<Entity> getEntitiesOnLine(bool getZombies, bool getHumans){
		if (getZombies && getHumans) {
			return this.allLivingEntities;
		} else if (getZombies) {
			return this.allLivingZombies;
		} else if (getHumans) {
			return this.allLivingHumans;
		} else {
			return new List<Entity> ();
		}
	}

	/// <summary>
	/// Dada una posicion del mundo con el eje Z en cero (para no alterar los calculos), se retorna el tileActual segun la posicion dada
	/// </summary>
	/// <returns>The current floor tile, tile actual en relacion a la posicion</returns>
	/// <param name="position">posicion para buscar la tile en el mundo</param>
	public FloorTile getCurrentFloorTile(Vector3 position){
		Collider2D col2D;
		return Tiles.Find (tile => {
			col2D = tile.GetComponent<Collider2D> ();
			return col2D.OverlapPoint(new Vector2(position.x, col2D.bounds.center.y));
		});
	}

	public Cell getCellByNumber(int cellNumber){
		FloorTile searched = Tiles.Find (tile => tile.TileNumber == cellNumber);
		return searched != null ? searched.AsCell : null;
	}

	public static Vector3 calcDeployCellPosition(int lineNumber, int cellNumber, Vector2 offset, Vector2 cellSize){
		Line currentLine = getLineByNumber(lineNumber);
		float perspectiveEffect = (5 - currentLine.LineNumber) * TAN30 * cellSize.y * CameraUtil.RatioProportionToRefRatio();
		float cellPositionX = currentLine.getTileByNumber (cellNumber).transform.position.x;
		return new Vector3(cellPositionX, currentLine.SpawnPoint.position.y + (offset.y), 700 - 100 * currentLine.LineNumber);
	}

	public static Vector3 calcEnemyPosition(int lineNumber, int cellNumber, Vector2 offset, Vector2 cellSize){
		return calcEnemyPosition(getLineByNumber(lineNumber), cellNumber, offset, cellSize);
	}

	public static Vector3 calcEnemyPosition(Line line, int cellNumber, Vector2 offset, Vector2 cellSize){
		float perspectiveEffect = (5 - line.LineNumber) * TAN30 * cellSize.y * CameraUtil.RatioProportionToRefRatio();
		return (Vector3)offset + new Vector3((cellNumber-1)*cellSize.x - perspectiveEffect, line.SpawnPoint.position.y, 700 - 100 * line.LineNumber);
	}

	public static Vector3 calcEnemyPosition(Line line, int cellNumber){
		LevelLayout.LineData levelLine = LevelLoading.Instance.LevelSelected.Lines[line.LineNumber - 1];
		Vector2 offset = levelLine.FirstCellOffset;
		Vector2 cellSize = LevelLoading.Instance.LevelSelected.CellSize;
		return calcEnemyPosition (line, cellNumber, offset, cellSize);
	}

	public static int calcEnemyCellNro(Line line, Vector3 position, bool debug = false){
		LevelLayout.LineData levelLine = LevelLoading.Instance.LevelSelected.Lines[line.LineNumber - 1];
		Vector2 offset = levelLine.FirstCellOffset;
		Vector2 cellSize = LevelLoading.Instance.LevelSelected.CellSize;
		float perspectiveEffect = (5 - line.LineNumber) * cellSize.y * TAN30 * CameraUtil.RatioProportionToRefRatio();
		return (int)((position.x - offset.x + perspectiveEffect + (cellSize.x * .5f)) / cellSize.x) + 1;
	}

	public static FloorTile calcEnemyFloorTile(Line line, Vector3 position, bool debug = false){
		int cellNro = calcEnemyCellNro (line, position, debug);
		return line.Tiles.Find (obj => obj.TileNumber == cellNro);
	}

	public static float calcPerspectiveOffset(Line line1, Line line2){
		if (line1 == null || line2 == null)
			return 0;
		Vector2 cellSize = LevelLoading.Instance.LevelSelected.CellSize;
		int lineDiff = line1.LineNumber - line2.LineNumber;
		return lineDiff * cellSize.y * TAN30 * CameraUtil.RatioProportionToRefRatio();
	}

	public static Line getLineByNumber(int lineNumber){
		List<Line> lines = getAllLines (false);
		int len = lines.Count;
		Line curr;
		for (int i = 0; i < len; i++) {
			curr = lines [i];
			if (curr.LineNumber == lineNumber)
				return curr;
		}
		return null;
	}

	/// <summary>
	/// Gets all lines, some of them can be passed by condition, onlyActive used for set flag the response on only active values
	/// </summary>
	/// <returns>The all lines.</returns>
	/// <param name="onlyActive">If set to <c>true</c> only active, lineas actives are used in game</param>
	public static List<Line> getAllLines(bool onlyActive = false){
		if (onlyActive) {
			return new List<Line> (FindObjectsOfType<Line> ()).FindAll (obj => obj.Active);
		}
		return new List<Line>(FindObjectsOfType<Line>());
	}

	public List<Cell> getCellsInLine(float predictMovementTime = 0f){
		List<Entity> entitiesOnLine = getEntitiesOnLine (true, true);
		LevelLayout.LineData line = LevelLoading.Instance.LevelSelected.Lines [this.lineNumber - 1];
		Vector2 cellSize = LevelLoading.Instance.LevelSelected.CellSize;

		float perspectiveEffect = (5 - this.LineNumber) * cellSize.y * TAN30 * CameraUtil.RatioProportionToRefRatio();
		int cellNumber, len = line.Cells.Count;
		List<Cell> result = new List<Cell>(len);
		for (cellNumber = -1; cellNumber < len; cellNumber++) {
			Cell cell = new Cell (this.LineNumber - 1, cellNumber + 1);
			entitiesOnLine.ForEach (delegate(Entity entity) {
				FloorTile currentFloorTile = this.getCurrentFloorTile(entity.transform.position);
				if(currentFloorTile != null && currentFloorTile.TileNumber == cellNumber + 1){
					cell.Entities.Add(entity);
				}
			});
			result.Add (cell);
		}
		return result;
	}

	/// <summary>
	/// Destroies the line, se usa cuando se libera esta linea, saca todos los zombies que estan en el, se da de baja las celdas, 
	/// cuanta cunado no se debe deployar y se manda una notificacion avisando que esta linea dejo de ser valida
	/// </summary>
	public void DestroyLine(List<Entity> entitiesSaved = null){
		Tiles.ForEach (obj => DestroyFloorTile(obj, false));
		List<Entity> entitiesOnLine = this.getEntitiesOnLine(true, true);
		entitiesOnLine.RemoveAll (entityOnLine => entitiesSaved != null && entitiesSaved.Contains(entityOnLine));
		entitiesOnLine.ForEach(entityOnLine => entityOnLine.getKilled());

		this.canDeployNormally = false;
		this.active = false;
		NotificationCenterCS.DefaultCenter.PostNotification (this, "OnLineDenied");
	}

	public void DestroyFloorTile(int tileNro, bool clearEnemies = true){
		this.DestroyFloorTile (getTileByNumber (tileNro), clearEnemies);
	}

	public void DestroyFloorTile(FloorTile tile, bool clearEnemies = true){
		if (tile != null) {
			tile.Hidden = true;
			int tileNro = tile.TileNumber;
			if (tileNro <= 0) {
				this.canDeployNormally = false;
				NotificationCenterCS.DefaultCenter.PostNotification (this, "OnLineStartDenied");
			}
			if (clearEnemies) {
				List<Cell> currentLineCells = this.getCellsInLine (0);
				currentLineCells.Find (obj => obj.cellNro == tileNro).Entities.ForEach (obj => obj.getKilled ());
			}
		}
	}

	public FloorTile getTileByNumber(int tileNro){
		return Tiles.Find (obj => obj.TileNumber == tileNro);
	}

	public static void printCellList(Line line, List<Cell> cells){
		cells.ForEach (delegate(Cell obj) {
		});
	}
}
