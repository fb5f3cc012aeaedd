/*
 * Inventory slot for one created unit, which the player moves into a squad slot by tapping it or
 * by dragging it onto a SlotSet. Both paths check locking, the shared weight budget in
 * UnitsToSendController and whether the target slot is fixed, then add one unit through
 * SendUnitsPopup. While dragging, the item follows the pointer and a UI raycast each frame records
 * the SlotSet under it. On release, the item always snaps back to where it started.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SlotUnitCreatedDraggable : SlotUnitCreated, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerUpHandler
{
    private Canvas targetCanvas;

    public Canvas TargetCanvas
    {
        get
        {
            if (targetCanvas == null)
            {
                // Cached on first use; the nearest Canvas up the hierarchy supplies the
                // GraphicRaycaster used while dragging.
                targetCanvas = GetComponentInParent<Canvas>();
            }

            return targetCanvas;
        }
    }

    public GameObject draggableGO;
    /// <summary>
    /// Set by OnDrag and cleared by OnEndDrag. OnPointerUp ignores a release while it is set, so
    /// ending a drag does not also count as a tap.
    /// </summary>
    private bool dragging = false;
    public bool dragOnSurfaces = true;
    private Vector3 startingPosition;
    private Vector3 startingMousePosition;

    private RectTransform m_DraggingPlane;

    private SlotSet slotSetDraggedOver;

    [SerializeField] GameObject weightContainer;
    [SerializeField] Text weightTxt;

    private bool draggable = true;

    private int weight;
    public int Weight
    {
        get
        {
            return weight;
        }
        set
        {
            weight = value;
            weightTxt.text = weight.ToString();
        }
    }

    public override int Amount
    {
        get { return base.Amount; }
        set
        {
            base.Amount = value;
            // draggable is recomputed here and in the Locked setter. It stays true only while the
            // slot has units and is unlocked, whichever of the two changes.
            draggable = Amount > 0 && !Locked;
        }
    }

    public override bool Locked
    {
        get { return base.Locked; }
        set
        {
            base.Locked = value;
            draggable = Amount > 0 && !Locked;
        }
    }

    public override void Initialize()
    {
        base.Initialize();
        if (autoset)
        {
            // Only auto-set slots take the entity's weight and show the weight badge.
            Weight = entityRelated.Weight;
            weightContainer.SetActive(true);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Lang lang = LanguageManager.Instance.GetLang();

        if (Locked)
        {
            ShowMessage.createMessage(lang.getString("SetUnits_UnitNotAvailable").Replace("@1", entityRelated.NameToDisplay), GameObject.Find("Canvas Messages").GetComponent<Canvas>());
            return;
        }
        // Locked slots have already reported why; a slot with no units, or one still mid-drag,
        // returns without a message.
        if (!draggable || dragging) return;

        // A slot that already holds this entity takes precedence over any empty slot.
        SlotSet slotSetToSendUnitTo = getSlotSetForGivenEntity(entityRelated);

        int totalUnits = UnitsToSendController.Instance.TotalUnitsToSend;
        int weight = UnitsToSendController.Instance.TotalUnitWeightToSend;

        int maxWeight = UnitsToSendController.Instance.MaxWeight;
        int spaceLeft = maxWeight - weight;
        // Integer division gives how many more of this unit fit. With max 100, current 90 and unit
        // weight 4, 10 / 4 = 2. A unit weight of 12 gives 0 and shows the max-units message.
        int maxUnits = spaceLeft / entityRelated.Weight;
        if (maxUnits <= 0)
        {
            ShowMessage.createMessage(lang.getString("SetUnits_MaxUnitsSet"), GameObject.Find("Canvas Messages").GetComponent<Canvas>());
        }
        else if (slotSetToSendUnitTo != null)
        {
            if (slotSetToSendUnitTo.IsFixed)
            {
                ShowMessage.createMessage(lang.getString("SetUnits_SlotFixed"), GameObject.Find("Canvas Messages").GetComponent<Canvas>());
            }
            else
            {
                SendUnitsPopup sup = SendUnitsPopup.Instance;
                sup.SetData(slotSetToSendUnitTo, this, new UnitDetail(entityRelated, 1), true);
                sup.SendUnits();
            }
        }
        else if (!UnitsToSendController.Instance.IsEntityKindFree(entityRelated))
        {
            ShowMessage.createMessage(lang.getString("SetUnits_UnitKindUsed"), GameObject.Find("Canvas Messages").GetComponent<Canvas>());
        }
        else
        {
            List<SlotSet> slots = SlotSetController.Slots;
            bool slotFound = false;
            foreach (SlotSet slot in slots)
            {
                // Takes the first slot whose Remaining is zero and that is not locked; otherwise
                // no-slot is reported.
                if (slot.Remaining > 0 || slot.Locked) continue;

                SendUnitsPopup sup = SendUnitsPopup.Instance;
                sup.SetData(slot, this, new UnitDetail(entityRelated, 1), true);
                sup.SendUnits();
                slotFound = true;
                break;
            }
            if (!slotFound)
            {
                ShowMessage.createMessage(lang.getString("SetUnits_NoSlotAvailable"), GameObject.Find("Canvas Messages").GetComponent<Canvas>());
            }
        }
    }

    public void OnBeginDrag(PointerEventData data)
    {
        Lang lang = LanguageManager.Instance.GetLang();

        if (Locked)
        {
            ShowMessage.createMessage(lang.getString("SetUnits_UnitNotAvailable").Replace("@1", entityRelated.NameToDisplay), GameObject.Find("Canvas Messages").GetComponent<Canvas>());
            return;
        }

        if (!draggable) return;

        // Cleared so that a slot remembered from an earlier drag cannot receive this one.
        slotSetDraggedOver = null;
        // Recorded so that every outcome of OnEndDrag can return the item here.
        startingPosition = draggableGO.transform.position;
    }

    public void OnDrag(PointerEventData data)
    {
        if (!draggable) return;

        dragging = true;
        if (draggableGO != null)
        {
            SetDraggedPosition(data);
        }

        List<RaycastResult> raycastResults = new List<RaycastResult>();
        TargetCanvas.GetComponent<GraphicRaycaster>().Raycast(data, raycastResults);
        foreach (RaycastResult raycastResult in raycastResults)
        {
            // The field is overwritten for each hit. If the raycast hits nothing, the value from
            // the previous OnDrag call is kept.
            slotSetDraggedOver = raycastResult.gameObject.GetComponentInParent<SlotSet>();
            if (slotSetDraggedOver != null)
            {
                OnDragOverSlotSet(slotSetDraggedOver);
                break;
            }
        }
    }

    private void OnDragOverSlotSet(SlotSet slotSetDraggedOver)
    {
    }

    public void OnEndDrag(PointerEventData data)
    {
        if (!draggable)
        {
            return;
        }
        dragging = false;
        if (slotSetDraggedOver != null)
        {
            Lang lang = LanguageManager.Instance.GetLang();
            if (slotSetDraggedOver.Locked) //ya esta seteada esa posicion
            {
                ShowMessage.createMessage(lang.getString("SetUnits_SlotLocked"), GameObject.Find("Canvas Messages").GetComponent<Canvas>());
                draggableGO.transform.position = startingPosition;
            }
            else if (slotSetDraggedOver.IsFixed)
            {
                ShowMessage.createMessage(lang.getString("SetUnits_SlotFixed"), GameObject.Find("Canvas Messages").GetComponent<Canvas>());
                draggableGO.transform.position = startingPosition;
            }
            else if (
                !UnitsToSendController.Instance.IsEntityKindFree(entityRelated) &&
                !UnitsToSendController.Instance.IsSameKind(slotSetDraggedOver.ZombieEntity, entityRelated) //es la misma especie que esta usada
                )//ya hay otra especie enviada
            {
                ShowMessage.createMessage(lang.getString("SetUnits_UnitKindUsed"), GameObject.Find("Canvas Messages").GetComponent<Canvas>());
                draggableGO.transform.position = startingPosition;
            }
            else
            {
                int units = UnitsToSendController.Instance.TotalUnitsToSend;
                int weight = UnitsToSendController.Instance.TotalUnitWeightToSend;

                LevelData ld = LevelData.getSelectedLevel();
                // The cap comes from the level data here: the summed human weight on procedural
                // levels, otherwise the level's MaxWeight.
                int maxWeight = ld.IsProcedural ? Entity.calcHumansWeight() : ld.MaxWeight;

                int spaceLeft = maxWeight - weight;
                int maxUnits = spaceLeft / entityRelated.Weight;

                if (maxUnits > 0)
                {
                    SendUnitsPopup sup = SendUnitsPopup.Instance;
                    // If this entity already sits in a slot, the unit is added there instead of
                    // the slot it was dropped on.
                    SlotSet slotWhereCanBeSet = getSlotSetForGivenEntity(entityRelated);

                    if (slotWhereCanBeSet == null)
                    {
                        sup.SetData(slotSetDraggedOver, this, new UnitDetail(entityRelated, 1), true);
                        sup.SendUnits();
                    }
                    else if (!slotWhereCanBeSet.IsFixed)
                    {
                        sup.SetData(slotWhereCanBeSet, this, new UnitDetail(entityRelated, 1), true);
                        sup.SendUnits();
                    }
                    else
                    {
                        ShowMessage.createMessage(lang.getString("SetUnits_SlotFixed"), GameObject.Find("Canvas Messages").GetComponent<Canvas>());
                        draggableGO.transform.position = startingPosition;
                    }
                }
                else
                {
                    ShowMessage.createMessage(lang.getString("SetUnits_MaxUnitsSet"), GameObject.Find("Canvas Messages").GetComponent<Canvas>());
                }

                // Returns the item to its start in this branch as well, whether the unit was added
                // or refused.
                draggableGO.transform.position = startingPosition;
            }

        }
        else
        {
            draggableGO.transform.position = startingPosition;
        }
    }

    private void SetDraggedPosition(PointerEventData data)
    {
        // With dragOnSurfaces, the plane follows whichever RectTransform is under the pointer;
        // otherwise the last plane is kept.
        if (dragOnSurfaces && data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
            m_DraggingPlane = data.pointerEnter.transform as RectTransform;

        var rt = draggableGO.GetComponent<RectTransform>();
        Vector3 globalMousePos;
        // Projects the screen point onto that plane through the press camera. If the ray misses
        // the plane, the item stays where it was.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlane, data.position, data.pressEventCamera, out globalMousePos))
        {
            rt.position = globalMousePos;
            rt.rotation = m_DraggingPlane.rotation;
        }

    }
}
