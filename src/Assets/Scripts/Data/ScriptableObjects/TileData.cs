/*
 * Holds a tile's sprites and an appearance priority, and picks the sprite that matches a tile
 * type.
 */
using UnityEngine;

public class TileData : ScriptableObject {

    [SerializeField]
    private Sprite tileSprite;

    [SerializeField]
    private int appereancePriority;

    [SerializeField]
    private Sprite goLeftSprite;

    [SerializeField]
    private Sprite goRightSprite;

    [SerializeField]
    private Sprite goBothSprite;

    public Sprite TileSprite {
		get {
			return tileSprite;
		}
	}

	public int AppereancePriority {
		get {
			return appereancePriority;
		}
	}

    /// <summary>
    /// GO_UP gets the left sprite and GO_DOWN the right one; GO_BOTH has its own, and any other
    /// type falls back to the plain tile sprite.
    /// </summary>
    public Sprite getSpriteByType(TileType type) {
        switch (type) {
            case TileType.GO_UP:
                return goLeftSprite;
            case TileType.GO_DOWN:
                return goRightSprite;
            case TileType.GO_BOTH:
                return goBothSprite;
            default:
                return tileSprite;
        }
    }
}
