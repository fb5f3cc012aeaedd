/*
 * One tile in a line of the floor grid. It exposes its line, its number and its lazily built Cell
 * coordinates, and it ties sprite visibility to FloorType. It can also alternate a stored up or
 * down direction and spawn drop flags at a marked point.
 */
using UnityEngine;
using System.Collections;

public class FloorTile : MonoBehaviour {

	[SerializeField]
	private Line line;
	public Line CurrentLine {
		get {
			return line;
		}
		set {
			line = value;
		}
	}

	[SerializeField]
	private int tileNumber;
	public int TileNumber {
		get {
			return tileNumber;
		}
	}

	[SerializeField]
	private TileEffectMarker effectMarker;
	public TileEffectMarker EffectMarker {
		get {
			return effectMarker;
		}
	}

	private Cell asCell;
	public Cell AsCell {
		get {
			// The Cell is built from the line and tile numbers on first access and then cached, so
			// later CurrentLine changes don't update it.
			if(asCell == null){
				if(line == null){
					Debug.LogError("tile without line", gameObject);
				}
				asCell = new Cell(line.LineNumber, TileNumber);
			}
			return asCell;
		}
	}

	private SpriteRenderer tileSprite;
	public Sprite Sprite {
		get {
			// tileSprite is only cached in Start, so before then this getter returns null and the
			// setters here and in Hidden would throw.
			return tileSprite != null ? tileSprite.sprite : null;
		}
		set {
			tileSprite.sprite = value;
		}
	}

	[SerializeField]
	private bool hidden;
	public bool Hidden {
		get {
			return hidden;
		}
		set {
			hidden = value;
			tileSprite.enabled = !hidden;
		}
	}

	[SerializeField]
	private TileType floorType;
	public TileType FloorType { 
		get {
			return floorType;
		}
		set {
			floorType = value;
			// Assigning HIDDEN hides the sprite; any other type shows it again.
			Hidden = floorType == TileType.HIDDEN; 
		}
	}

	[SerializeField]
	private float screenPosY;
	private TileType lastDirection;

	[SerializeField]
	private ZombieDropFlag flagPrefab;

	[SerializeField]
	private Transform flagSpawnPosition;

	private const float magicNumber = 1.08f;

	// Use this for initialization
	void Start () {
		tileSprite = transform.GetComponent<SpriteRenderer> ();
		StartCoroutine(LateStart());
	}
	
	IEnumerator LateStart () {
		yield return new WaitForEndOfFrame();
	}

	public TileType getSetNextDirection(){
		// Directions alternate, GO_UP then GO_DOWN then GO_UP. When no direction is set yet, the
		// first one is chosen 50/50 at random.
		switch(lastDirection){
		case TileType.GO_UP:
			lastDirection = TileType.GO_DOWN;
			return lastDirection;
		case TileType.GO_DOWN:
			lastDirection = TileType.GO_UP;
			return lastDirection;
		default:
			lastDirection = Random.value < 0.5f ? TileType.GO_DOWN : TileType.GO_UP;
			return lastDirection;
		}
	}

	public void MakeFlag(Entity human){
		// The flag is parented to flagSpawnPosition and its local position is then zeroed, so it
		// sits exactly on that point.
		ZombieDropFlag flag = Instantiate (flagPrefab, flagSpawnPosition, true);
		flag.transform.localPosition = Vector3.zero;
		flag.SetHuman (human);
	}

	public static FloorTile GetFloorTileForCell (Cell cell)
	{
		return Line.getLineByNumber (cell.lineNro).getTileByNumber (cell.cellNro);
	}
}
