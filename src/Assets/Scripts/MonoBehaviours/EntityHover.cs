/*
 * Lets the mouse reach buttons lying under an entity's collider and shows that entity's attack
 * range. The Unity mouse callbacks on this object all call checkMouseHits. When the deploy
 * controller's cellUnitSelected flag is set, that check raycasts UI graphics for a CellButton;
 * otherwise it raycasts 2D colliders for a LineButton. The button found is kept in
 * cellButtonCovered or lineButtonCovered, and enter, exit and click events are then forwarded to
 * it. Start must run before any mouse callback, because every check uses the raycaster, event
 * system and controller it looks up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EntityHover : MonoBehaviour
{
    [SerializeField]
    private Entity relatedEntity;

    private Collider2D ownCollider;

    private GraphicRaycaster graphicRaycaster;
    private EventSystem eventSystem;
    private SlotsDeployController slotsDeployController;

    private EntityHover lastHoverEntered;
    /// <summary>
    /// Tiles tinted red by the last OnMouseEnter, kept so ClearLastTilesSelected can reset them.
    /// </summary>
    private List<FloorTile> lastTilesSelected = new List<FloorTile>();
    /// <summary>
    /// Button under the pointer, or null. Each check updates only one of these two fields, chosen
    /// by the controller's cellUnitSelected flag.
    /// </summary>
    private LineButton lineButtonCovered;
    private CellButton cellButtonCovered;

    // Use this for initialization
    void Start()
    {
        // Needs a GameObject named "Canvas Background" with a GraphicRaycaster, and cell buttons
        // are only looked for on that canvas.
        this.graphicRaycaster = GameObject.Find("Canvas Background").GetComponent<GraphicRaycaster>();
        this.eventSystem = FindObjectOfType<EventSystem>();
        this.ownCollider = this.GetComponent<Collider2D>();
        this.slotsDeployController = GameManager.Instance.SlotsController;
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnMouseEnter()
    {
        // The check runs first so ClearLastTilesSelected sees the current lineButtonCovered when
        // it chooses between Restore and SetOff.
        checkMouseHits();
        ClearLastTilesSelected();
        Entity entity = this.relatedEntity;
        if (entity != null)
        {
            this.lastHoverEntered = this;
            this.lastTilesSelected.Clear();
            entity.CellsInAttackRange.ForEach(cellInRange =>
            {
                FloorTile tile = FloorTile.GetFloorTileForCell(cellInRange);
                tile.EffectMarker.SetRed();
                lastTilesSelected.Add(tile);
            });
        }
    }

    void OnMouseExit()
    {
        // The covered button's graphic is hidden from raycasts during the check. The check then
        // either finds another CellButton beneath or sends an exit to this one and sets the field
        // to null.
        CellButton covered = this.cellButtonCovered;
        if (this.cellButtonCovered != null)
        {
            this.cellButtonCovered.Button.targetGraphic.raycastTarget = false;
        }
        checkMouseHits();
        if (covered != null)
        {
            // Raycasting is turned back on. If the check found nothing, the old button is kept so
            // it still gets the pointer enter below.
            covered.Button.targetGraphic.raycastTarget = true;
            if (this.cellButtonCovered == null)
                this.cellButtonCovered = covered;
        }
        ClearLastTilesSelected();

        // Whatever button remains gets a fresh pointer enter at the mouse position, and then the
        // field is cleared.
        if (this.cellButtonCovered != null)
        {
            this.eventSystem.SetSelectedGameObject(null);
            this.cellButtonCovered.Button.OnPointerEnter(this.BuildPointerEventData());            
            this.cellButtonCovered = null;
        }
    }

    private void ClearLastTilesSelected()
    {
        if (this.lastTilesSelected != null)
        {
            this.lastTilesSelected.ForEach(lastTileSelected =>
            {
                // Tiles go back to their previous marker while a LineButton is covered and are
                // switched off otherwise. The list itself is not emptied here; OnMouseEnter clears
                // it before refilling.
                if (this.lastTilesSelected != null && this.lineButtonCovered != null)
                {
                    lastTileSelected.EffectMarker.Restore();
                }
                else
                {
                    lastTileSelected.EffectMarker.SetOff();
                }
            });
        }
    }

    void OnMouseOver()
    {
        checkMouseHits();
    }

    void OnMouseUp()
    {
        checkMouseHits();
        // A line button gets a click with null event data, while a cell button gets one built from
        // the mouse position.
        if (this.slotsDeployController.lineUnitSelected && this.lineButtonCovered != null)
        {
            this.lineButtonCovered.OnPointerClick(null);
        }
        else if(this.slotsDeployController.cellUnitSelected && this.cellButtonCovered != null){            
            this.cellButtonCovered.Button.OnPointerClick(this.BuildPointerEventData());
        }
    }

    private void checkMouseHits(){
        if (this.slotsDeployController.cellUnitSelected)
        {
            CellButton _cellButtonCovered = null;
            List<RaycastResult> results = this.getGraphicRaycasterHits();
            foreach (RaycastResult result in results)
            {
                // The search starts at the hit graphic's parent and walks upward. The first
                // result, in the raycaster's order, that has a CellButton wins.
                if ((_cellButtonCovered = result.gameObject.transform.parent.GetComponentInParent<CellButton>()))
                {
                    Debug.Log("Over " + _cellButtonCovered, _cellButtonCovered.gameObject);
                    // Before a different button is selected, the old one gets an exit and the
                    // event system's selection is cleared.
                    if (this.cellButtonCovered != null && _cellButtonCovered != this.cellButtonCovered)
                    {
						this.cellButtonCovered.Button.OnPointerExit(null);
                        this.eventSystem.SetSelectedGameObject(null);
                    }
                    this.cellButtonCovered = _cellButtonCovered;
                    _cellButtonCovered.Button.Select();
                    break;
                }
            }
			// With no CellButton under the pointer, the previous one gets an exit and is
			// forgotten.
			if (_cellButtonCovered == null && this.cellButtonCovered != null)
			{
				this.cellButtonCovered.Button.OnPointerExit(null);
                this.eventSystem.SetSelectedGameObject(null);
				this.cellButtonCovered = null;
			}			
        }
        else
        {
            LineButton _lineButtonCovered = null;
            RaycastHit2D[] hits = this.getMouseHits();
            foreach (RaycastHit2D hit in hits)
            {
                if ((_lineButtonCovered = hit.collider.GetComponent<LineButton>()))
                {
                    // Here LineButton's own mouse methods are called directly instead of pointer
                    // events.
                    if (this.lineButtonCovered != null && _lineButtonCovered != this.lineButtonCovered)
                    {
                        this.lineButtonCovered.OnMouseExit();
                    }
                    this.lineButtonCovered = _lineButtonCovered;
                    _lineButtonCovered.OnMouseOver();
                    break;
                }
            }
            if (_lineButtonCovered == null && this.lineButtonCovered != null)
            {
                this.lineButtonCovered.OnMouseExit();
                this.lineButtonCovered = null;
            }
        }
    }

    private List<RaycastResult> getGraphicRaycasterHits()
    {        
        PointerEventData eventData = this.BuildPointerEventData();
        var raycastResults = new List<RaycastResult>();
		//Raycast using the Graphics Raycaster and mouse click position
        this.graphicRaycaster.Raycast(eventData, raycastResults);
        return raycastResults;
    }

    public PointerEventData BuildPointerEventData()
    {
        return new PointerEventData(this.eventSystem) { position = Input.mousePosition };
    }

    private RaycastHit2D[] getMouseHits()
    {
        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // With a zero direction, RaycastAll returns the colliders that contain the point itself.
        RaycastHit2D[] hits = Physics2D.RaycastAll(pos, Vector2.zero);
        return hits;
    }

    public void Disable()
    {
        // The tile markers are cleared first, then the whole GameObject is deactivated.
        this.ClearLastTilesSelected();
        this.gameObject.SetActive(false);
    }
}
