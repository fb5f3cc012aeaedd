/*
 * Drives a tile marker sprite through off, selected and tainted states. Tainting with red, blue or
 * yellow overrides selection until Restore clears it. The collider is fetched lazily and cached
 * for toggling.
 */
using UnityEngine;

public class TileEffectMarker : MonoBehaviour
{
    [SerializeField]
    SpriteRenderer sprite;
    [SerializeField]
    Color red;
    [SerializeField]
    Color blue;
    [SerializeField]
    Color yellow;
    [SerializeField]
    Color selected;
    Collider2D collider;
    bool wasSelected;
    bool wasTainted;

    public bool WasSelected
    {
        get
        {
            return wasSelected;
        }
        set
        {
            wasSelected = value;
        }
    }
    public bool WasTainted
    {
        get
        {
            return wasTainted;
        }
    }

    public void SetOff()
    {
        if (sprite != null)
        {
            sprite.enabled = false;
        }
        wasSelected = false;
        wasTainted = false;
    }
    public void Restore()
    {
        // The taint is cleared first because SetSelected does nothing on a tainted marker. A
        // marker that was not selected is turned off instead.
        if (wasSelected)
        {
            wasTainted = false;
            SetSelected();
        }
        else
        {
            SetOff();
        }
    }
    public void SetSelected()
    {
        // A tainted marker keeps its colour and is not marked as selected.
        if (!wasTainted)
        {
            SetOn();
            sprite.color = selected;
            wasSelected = true;
        }
    }
    public void SetOn()
    {
        sprite.enabled = true;
    }
    public void SetRed()
    {
        SetOn();
        sprite.color = red;
        // Tainting leaves wasSelected untouched, so Restore can return the tile to its selected
        // look afterwards.
        wasTainted = true;
    }
    public void SetBlue()
    {
        SetOn();
        sprite.color = blue;
        wasTainted = true;
    }
    public void SetYellow()
    {
        SetOn();
        sprite.color = yellow;
        wasTainted = true;
    }
    Collider2D Collider
    {
        get
        {
            if (collider == null)
            {
                collider = GetComponent<Collider2D>();
            }
            return collider;
        }
    }
    public bool EnableCollider
    {
        get
        {
            return Collider.enabled;
        }
        set
        {
            Collider.enabled = value;
        }
    }

}
