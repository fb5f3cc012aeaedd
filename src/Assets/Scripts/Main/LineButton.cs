/*
 * Lets the player pick a line. A click while the game is running and not finished deploys a unit
 * in that line through a SlotsDeployController. Hovering highlights the effect markers of the
 * line's tiles, and leaving clears them. Start caches the collider and registers for the
 * "OnGameFinished" notification, which clears the highlight and then disables the collider.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class LineButton : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private SlotsDeployController slotDeplotController;

    public Line line;
    private bool interactable = true;
    private Collider2D ownCollider;
    private bool entered;

    /// <summary>
    /// Builds a new list on every read, with one marker per tile in the line's tile order, so
    /// callers can change the list without touching the line.
    /// </summary>
    public List<TileEffectMarker> TileMarkers
    {
        get
        {
            List<TileEffectMarker> tileMarkers = new List<TileEffectMarker>();
            line.Tiles.ForEach(tile => tileMarkers.Add(tile.EffectMarker));
            return tileMarkers;
        }
    }

    // Use this for initialization
    void Start ()
    {
        ownCollider = GetComponent<Collider2D>();
        NotificationCenterCS.DefaultCenter.AddObserver(this, "OnGameFinished");
    }

    public void deploy()
    {
        if (slotDeplotController == null)
        {
            // When the serialized reference is unset, the controller is looked up in the scene on
            // the first deploy and kept for later calls.
            slotDeplotController = FindObjectOfType<SlotsDeployController>();
        }
        slotDeplotController.deployUnitInLine(this.line);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (GameManager.Instance.GameStarted && !GameManager.Instance.IsFinished)
            deploy();
    }

    void OnMouseEnter()
	{
        if (!GameManager.Instance.GameStarted)
            return;
        entered = true;
        TileMarkers.ForEach(effect =>
        {
            effect.SetSelected();
        });
	}

    void RenableCollider()
    {
        ownCollider.enabled = true;
    }

    public void OnMouseExit()
    {
        // Tainted markers keep their look, and only untainted ones are switched off, but
        // WasSelected is cleared on every marker.
        entered = false;
        TileMarkers.ForEach(effect =>
        {
            if(!effect.WasTainted)
                effect.SetOff();
            effect.WasSelected = false;
        });
        
    }

    public void OnMouseOver()
    {
        // Catches a pointer that was already over the collider when the game started, because
        // OnMouseEnter returns before setting entered until then.
        if (!entered)
        {
            OnMouseEnter();
        }
    }

    public bool Interactable
    {
        get
        {
            return interactable;
        }
        set
        {
            interactable = value;
            // Uses the collider cached in Start, so this must not be set before Start has run.
            ownCollider.enabled = value;
        }
    }

    public void OnGameFinished()
    {
        // Clears the highlight first, because disabling the collider stops further mouse events.
        OnMouseExit();
        Interactable = false;
    }

    
}
