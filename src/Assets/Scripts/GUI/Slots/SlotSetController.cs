/*
 * Handles the slots of a unit-sending panel. Each SlotSet holds one entity type, a remaining
 * count, an element-coloured background and a level badge. Dragging a slot's icon onto another
 * SlotSet swaps their contents. Dropping it on a matching SlotUnitCreatedDraggable, or releasing
 * the pointer without dragging, passes the slot, the matching created-units slot and a UnitDetail
 * to SendUnitsPopup and calls SendUnits. SlotsSetController gathers its child SlotSets and, on
 * Awake, empties the slots the selected level allows while locking and hiding the rest. It also
 * converts between the slots and lists of UnitDetail.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using DG.Tweening;

public class SlotSet : MonoBehaviour, 
	IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerUpHandler, ImprovementSuscriptor.IUnitImprovement, IMonoBehaviour {
    [SerializeField]
    private GameObject zombie = null;
    public GameObject Zombie {
        get { return zombie; }
    }

    private EntityData zombieEntityData = null;
    public EntityData ZombieEntity {
        get { return zombieEntityData; }
        // Keeps the zombie GameObject in step with the assigned entity, and clears it when the
        // entity is null.
        set {
            zombieEntityData = value;
            if (zombieEntityData != null) {
                this.zombie = zombieEntityData.EntityRelated.gameObject;
            }
            else {
                this.zombie = null;
            }
        }
    }

    private Canvas targetCanvas = null;
    public Canvas TargetCanvas {
        get {
            // Looked up lazily on first use and cached. OnDrag needs this canvas's
            // GraphicRaycaster.
            if (targetCanvas == null) {
                targetCanvas = GetComponentInParent<Canvas>();
            }
            return targetCanvas;
        }
    }

    [SerializeField]
    private int remaining = 3;
    public int Remaining {
        get { return remaining; }
        // At zero or below the background switches to the empty sprite. A positive value restores
        // only the amount holder, so callers set the background themselves; setUnitDetail does
        // this before assigning Remaining. The empty-units button is visible only while something
        // remains.
        set {
            remaining = value;
            amountRemainingTxt.text = value.ToString();
            if (remaining <= 0) {
                btnBackground.sprite = emptyBackground;
                amountHolder.sprite = emptyAmountHolder;
            }
            else {
                amountHolder.sprite = normalAmountHolder;
            }
            emptyUnitsBtn.gameObject.SetActive(remaining > 0);
        }
    }

    [SerializeField]
    private bool locked = false;
    public bool Locked {
        get { return locked; }
        set { locked = value; }
    }

    [SerializeField]
    private GameObject slotContainer = null;

    [SerializeField]
    private Image btnBackground = null;

    [SerializeField]
    private GameObject availableGO = null;

    [SerializeField]
    private Image btnBorder = null;

    [SerializeField]
    private Text entityNameTxt = null;

    [SerializeField]
    private Image entityIconImg = null;

    [SerializeField]
    private Image entityIconSelectedImg = null;

    [SerializeField]
    private Image amountHolder = null;

    [SerializeField]
    private GameObject amountFixedHolder = null;

    [SerializeField]
    private Text amountRemainingTxt = null;

    [SerializeField]
    private Text amountToReplenishTxt = null;

    [SerializeField]
    private Image lvlImg = null;

    private bool isFixed = false;
    public bool IsFixed {
        get { return isFixed; }
        set { isFixed = value; }
    }

    private int fixedAmount = 0;
    public int FixedAmount {
        get { return fixedAmount; }
        set { fixedAmount = value; }
    }

    [SerializeField]
    private SlotsSetController controller = null;

    [SerializeField]
    private AudioSource slotAudioSource = null;
    public AudioSource SlotAudioSource {
        get {
            if (slotAudioSource == null) {
                this.slotAudioSource = GetComponent<AudioSource>();
            }
            return slotAudioSource;
        }
    }

    [SerializeField]
    private RectTransform imageRefRectTransform = null;

    [SerializeField]
    private RectTransform selectedImageRefRectTransform = null;

    [SerializeField]
    private GameObject emptyUnitsBtn = null;

    private Transform indicatorPoint;
    public Transform IndicatorPoint {
        get {
            return indicatorPoint;
        }
    }

    // Upgradeable components
    #region Upgradeable
    
    private int unitLevel = 0;
    public int UnitLevel {
        get {
            return unitLevel;
        }
        // With no entity the maximum is taken as 5. For example, if the entity's maximum is 3,
        // then level 3 shows the max sprite and level 2 shows the level-2 sprite. Level 0 or any
        // value outside 1 to 5 that is not the maximum falls to the default branch and hides the
        // badge.
        set {
            unitLevel = value;
            this.lvlImg.gameObject.SetActive(true);
            int levelMax = (this.ZombieEntity != null) ? GameProgress.getGameProgress().getUnitLevelMax(this.ZombieEntity) : 5;
            if (unitLevel > 0 && levelMax == unitLevel) {
                this.lvlImg.sprite = this.lvlConfig.lvlMaxSpr;
            }
            else {
                switch (unitLevel) {
                    case 1:
                        this.lvlImg.sprite = this.lvlConfig.lvl1Spr;
                        break;
                    case 2:
                        this.lvlImg.sprite = this.lvlConfig.lvl2Spr;
                        break;
                    case 3:
                        this.lvlImg.sprite = this.lvlConfig.lvl3Spr;
                        break;
                    case 4:
                        this.lvlImg.sprite = this.lvlConfig.lvl4Spr;
                        break;
                    case 5:
                        this.lvlImg.sprite = this.lvlConfig.lvlMaxSpr;
                        break;
                    default:
                        this.lvlImg.gameObject.SetActive(false);
                        break;
                }
            }
        }
    }
	#endregion

    // Sprites
    #region Sprites
    public Sprite normalBackground;
    public Sprite iceBackground;
    public Sprite fireBackground;
    public Sprite lightningBackground;
    public Sprite emptyBackground;

    public Sprite unselectedBorder;
    public Sprite selectedBorder;

    public Sprite fixedSlot;

    public Sprite normalAmountHolder;
    public Sprite emptyAmountHolder;

    [SerializeField]
    private UnitLvlSprites lvlConfig = null;

    private Tween currentTween = null;
    #endregion

    [SerializeField]
    public bool dragOnSurfaces = true;

    /// <summary>
    /// Set to false for empty and fixed slots, which turns off every drag and pointer-up handler
    /// below.
    /// </summary>
    private bool draggable = true;

    #region IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerUpHandler implementation

    /// <summary>
    /// A slot with no entity at start shows the "available" placeholder and hides the icon, name,
    /// amount and empty button.
    /// </summary>
    void Start() {
        if (this.ZombieEntity == null) {
            this.availableGO.SetActive(true);
            this.entityIconImg.enabled = false;
            this.entityNameTxt.enabled = false;
            this.amountHolder.gameObject.SetActive(false);
            this.emptyUnitsBtn.gameObject.SetActive(false);
        }

        ImprovementSuscriptor.Instance.addObserver(this);
    }

    private bool dragging = false;
    /// <summary>
    /// Ignored mid-drag. Otherwise any running tween is completed so it jumps to its end state.
    /// </summary>
    public void OnSlotSelected(bool selected) {
		if (dragging) {
			return;
		}	
        if (currentTween != null) {
            currentTween.Complete();
		}
    }

    /// <summary>
    /// The dragging flag keeps the release at the end of a drag from also sending a unit. A plain
    /// release sends one unit of this slot's type.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData) {
        if(!draggable || dragging) {
            return;
        }
        SlotUnitCreatedDraggable s = getSlotUnitCreated(ZombieEntity);
        SendUnitsPopup sup = SendUnitsPopup.Instance;
        sup.SetData(this , s, new UnitDetail(this.ZombieEntity, 1), false);
        sup.SendUnits();
    }

	#region Logic for dragging entities from one slot to another
	/// <summary>
	/// The plane the dragged icon is projected onto. SetDraggedPosition replaces it with whatever
	/// RectTransform is under the pointer when dragOnSurfaces is on.
	/// </summary>
	private RectTransform m_DraggingPlane;
    private Vector3 startingPosition, startingMousePosition;

    public void OnBeginDrag (PointerEventData data) {
        if(!draggable) {
            return;
        }
        // Drop targets from an earlier drag are cleared so a stale target cannot receive this
        // drop.
        slotSetDraggedOver = null;
        slotUnitCreatedDraggedOver = null;
        this.startingPosition = entityIconSelectedImg.transform.localPosition;
        // Sorting order 2 draws the dragged icon above the neighbouring slots. OnEndDrag puts it
        // back to 1.
        entityIconImg.GetComponent<Canvas>().sortingOrder = 2;
        entityIconSelectedImg.GetComponent<Canvas>().sortingOrder = 2;
        if (controller.Selected != this) {
            if (controller.Selected != null) {
                controller.Selected.OnSlotSelected(false);
            }
            // Turning on this slot's Toggle makes it the selected one, after the previously
            // selected slot has been told it was deselected.
            GetComponentInChildren<Toggle>().isOn = true;
        }
    }

    public void OnDrag(PointerEventData data) {
        if(!draggable) {
            return;
        }
        this.dragging = true;
        SetDraggedPosition(data);

		// I search in all of the objects received in the
		// raycast results cause if I just pass the current object
		// to the raycast and search against Physics, it does not detect
		// UI elements
		// This help me do something when passing other slots
		PointerEventData pointer_data = new PointerEventData(EventSystem.current);
		pointer_data.position = Input.mousePosition;
        var graphicRaycaster = this.TargetCanvas.GetComponent<GraphicRaycaster>();
        List<RaycastResult> results = new List<RaycastResult> ();
        graphicRaycaster.Raycast (data, results);

        // The targets are reset on every drag event, so only what is under the pointer at release
        // counts.
        this.slotSetDraggedOver = null;
        this.slotUnitCreatedDraggedOver = null;

        // Keeps the first SlotSet hit that is not this slot, and the first
        // SlotUnitCreatedDraggable hit. Later hits in the same raycast do not replace them.
        foreach (RaycastResult result in results) {
            if (this.slotSetDraggedOver == null) {
                this.slotSetDraggedOver = result.gameObject.GetComponentInParent<SlotSet>();
                if (this.slotSetDraggedOver == this) {
                    this.slotSetDraggedOver = null;
                }
                else if(this.slotSetDraggedOver != null) {
                    this.OnDragOverSlotSet(this.slotSetDraggedOver);
                }
            }

            if (this.slotUnitCreatedDraggedOver == null) {
                this.slotUnitCreatedDraggedOver = result.gameObject.GetComponentInParent<SlotUnitCreatedDraggable>();
                if (this.slotUnitCreatedDraggedOver != null) {
                this.OnDragOverSlotUnitCreatedDraggable(this.slotUnitCreatedDraggedOver);
            }
        }
        }
    }
    public void OnEndDrag(PointerEventData data) {
        if(!draggable) {
            return;
        }
        this.dragging = false;
        RectTransform currentEntityImg;
        // The selected slot shows its selection icon, so that is the image that was moved and must
        // be snapped back.
        if (controller.Selected == this) {
            currentEntityImg = entityIconSelectedImg.GetComponent<RectTransform>();
        }
        else {
            currentEntityImg = entityIconImg.GetComponent<RectTransform>();
        }
        currentEntityImg.anchoredPosition = Vector2.zero;
        entityIconImg.GetComponent<Canvas>().sortingOrder = 1;
        entityIconSelectedImg.GetComponent<Canvas>().sortingOrder = 1;
        GetComponentInChildren<Toggle>().isOn = true;
        // A SlotSet target takes priority over a SlotUnitCreatedDraggable target. Locked and fixed
        // targets are refused with a message.
        if(this.slotSetDraggedOver != null && this.slotSetDraggedOver != this) {
            if (slotSetDraggedOver.Locked) {
				Lang lang = LanguageManager.Instance.GetLang();
				ShowMessage.createMessage (lang.getString ("SetUnits_SlotLocked"), GameObject.Find("Canvas Messages").GetComponent<Canvas>());
            }
            else if (slotSetDraggedOver.IsFixed) {
				Lang lang = LanguageManager.Instance.GetLang();
				ShowMessage.createMessage (lang.getString ("SetUnits_SlotFixed"), GameObject.Find("Canvas Messages").GetComponent<Canvas>());
            }
            else {
                // The target's contents are read before it is overwritten. For example, if this
                // slot holds (X, 4) and the target holds (Y, 2), the target becomes (X, 4) and
                // this slot becomes (Y, 2). If the target was empty, this slot is emptied. Both
                // slots end up non-fixed, with their levels taken from GameProgress.
                EntityData entityData = slotSetDraggedOver.ZombieEntity;
                int remainingSlot = slotSetDraggedOver.Remaining;
                slotSetDraggedOver.setUnitDetail(new UnitDetail(ZombieEntity, Remaining));
                if (entityData != null) {
                    setUnitDetail(new UnitDetail(entityData, remainingSlot));
                }
                else {
                    setEmpty();
                }
            }
        }
        else if(this.slotUnitCreatedDraggedOver != null) {
            // Only a created-units slot of the same entity type accepts the drop, and it receives
            // one unit.
            if (this.slotUnitCreatedDraggedOver.entityRelated == this.ZombieEntity) {
                SendUnitsPopup sup = SendUnitsPopup.Instance;
                sup.SetData(this, this.slotUnitCreatedDraggedOver, new UnitDetail(this.ZombieEntity, 1), false);
                sup.SendUnits();
            }
            else {
                Lang lang = LanguageManager.Instance.GetLang();
                ShowMessage.createMessage(lang.getString("SetUnits_NotSameType"), GameObject.Find("Canvas Messages").GetComponent<Canvas>());
            }
        }
    }

    private SlotSet slotSetDraggedOver = null;
    private SlotUnitCreatedDraggable slotUnitCreatedDraggedOver = null;
    private void OnDragOverSlotSet(SlotSet slotSetDraggedOver) {

    }
    private void OnDragOverSlotUnitCreatedDraggable(SlotUnitCreatedDraggable slotUnitCreatedDraggedOver) {

    }
    
    /// <summary>
    /// Passes the whole remaining amount, not just one unit, to the popup.
    /// </summary>
    public void EmptySlot() {
        // List.Find returns null when no SlotUnitCreatedDraggable in the scene matches the entity.
        SlotUnitCreatedDraggable s = getSlotUnitCreated(ZombieEntity);
        SendUnitsPopup sup = SendUnitsPopup.Instance;
        sup.SetData(this, s, new UnitDetail(this.ZombieEntity, Remaining), false);
		sup.SendUnits();
	}

    void SetDraggedPosition(PointerEventData data) {
        // When dragOnSurfaces is off, or nothing is under the pointer, the previous plane is kept.
        if (dragOnSurfaces && data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
            m_DraggingPlane = data.pointerEnter.transform as RectTransform;

        RectTransform currentEntityImg;
        if (controller.Selected == this) {
            currentEntityImg = entityIconSelectedImg.GetComponent<RectTransform>();
        }
        else {
            currentEntityImg = entityIconImg.GetComponent<RectTransform>();
        }

        Vector3 globalMousePos;
        // The screen point is converted to a world point on the plane. The icon is moved only when
        // that conversion succeeds, and it then takes on the plane's rotation.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlane, data.position, data.pressEventCamera, out globalMousePos)) {
            currentEntityImg.position = globalMousePos;
            currentEntityImg.rotation = m_DraggingPlane.rotation;
        }
    }

    #endregion

    public void deselect() {
        GetComponentInChildren<Toggle>().isOn = false;
    }

    public void setEmpty() {
        this.gameObject.SetActive(true);
        this.amountHolder.gameObject.SetActive(true);
        // Remaining is set first: at zero it swaps in the empty background, which is then replaced
        // with the normal background. The amount holder is turned on here and hidden again a few
        // lines down.
        this.Remaining = 0;
        this.ZombieEntity = null;
        this.availableGO.SetActive(true);
        this.btnBackground.sprite = this.normalBackground;
        this.btnBackground.gameObject.SetActive(true);
        this.amountHolder.gameObject.SetActive(false);
        this.emptyUnitsBtn.gameObject.SetActive(false);
        this.amountFixedHolder.gameObject.SetActive(false);
        this.GetComponent<Toggle>().interactable = true;
        this.entityIconImg.enabled = false;
        this.entityIconSelectedImg.enabled = false;
        this.entityNameTxt.text = String.Empty;
        this.entityNameTxt.enabled = false;
        // With the entity already cleared, the maximum level falls back to 5, so level 0 reaches
        // the default branch and hides the badge.
        this.UnitLevel = 0;
        this.Locked = false;
        this.draggable = false;
    }

    public void setUnitDetail(UnitDetail unitDetail, bool isFixed = false) {
        this.gameObject.SetActive(true);
        this.amountHolder.gameObject.SetActive(true);
        this.emptyUnitsBtn.gameObject.SetActive(unitDetail.Quantity > 0);
        this.availableGO.SetActive(false);

        // The background is chosen before Remaining is set, so a quantity of 0 still ends on the
        // empty background.
        switch (unitDetail.EntityDataRelated.EntityRelated.Element) {
            case Element.ELECTRIC:
                btnBackground.sprite = lightningBackground;
                break;
            case Element.FIRE:
                btnBackground.sprite = fireBackground;
                break;
            case Element.ICE:
                btnBackground.sprite = iceBackground;
                break;
            default:
                btnBackground.sprite = normalBackground;
                break;
        }
        // Remaining is set before ZombieEntity, and UnitLevel is set after it, so the level
        // maximum is looked up for the new entity.
        Remaining = unitDetail.Quantity;
        ZombieEntity = unitDetail.EntityDataRelated;
        // A fixed slot cannot be dragged or toggled and records its quantity in FixedAmount.
        // Otherwise FixedAmount is -1.
        if (isFixed) {
            draggable = false;
            amountFixedHolder.gameObject.SetActive(true);
            FixedAmount = unitDetail.Quantity;
            GetComponent<Toggle>().interactable = false;
        }
        else {
            draggable = true;
            amountFixedHolder.gameObject.SetActive(false);
            FixedAmount = -1;
            GetComponent<Toggle>().interactable = true;
        }

        // Each icon first copies the sprite and rect of its reference image, then is refit to the
        // entity's icon while keeping its proportions.
        entityIconImg.sprite = this.imageRefRectTransform.GetComponent<Image>().sprite;
        GUIUtils.copyRectTransform(imageRefRectTransform, entityIconImg.rectTransform);

        GUIUtils.changeSpriteKeepingProportions(entityIconImg, ZombieEntity.Icon.IconIdle);
        entityIconImg.enabled = true;
        entityIconSelectedImg.sprite = this.selectedImageRefRectTransform.GetComponent<Image>().sprite;
        GUIUtils.copyRectTransform(selectedImageRefRectTransform, entityIconSelectedImg.rectTransform);
        GUIUtils.changeSpriteKeepingProportions(entityIconSelectedImg, ZombieEntity.Icon.IconSelection);
        entityIconSelectedImg.enabled = false;
        entityNameTxt.text = ZombieEntity.NameToDisplay;
        entityNameTxt.enabled = true;
        // A FixedUnitDetail carries its own level. Any other detail uses the player's current
        // level for that entity.
        if (unitDetail is FixedUnitDetail) {
            this.UnitLevel = ((FixedUnitDetail)unitDetail).Level;
        }
        else {
            this.UnitLevel = GameProgress.getGameProgress().getUnitLevelNro(ZombieEntity);
        }
        
        Locked = false;
        IsFixed = isFixed;
    }

    public static SlotUnitCreatedDraggable getSlotUnitCreated(EntityData entityRelated) {
        return new List<SlotUnitCreatedDraggable>(FindObjectsOfType<SlotUnitCreatedDraggable>()).Find(obj => obj.entityRelated == entityRelated);
    }

    // Upgradeable Maximum

    #region Upgradeable maximum implementation
    #region Implemented interface IUnitImprovement

    public void OnUnitSelected(EntityData unitSelected) {

    }

    /// <summary>
    /// Re-reads the level only when the levelled-up entity is the one this slot holds.
    /// </summary>
    public void OnUnitLeveledUp(EntityData unitLeveledUp) {
        if (unitLeveledUp == ZombieEntity) {
            this.UnitLevel = GameProgress.getGameProgress().getUnitLevelNro(ZombieEntity);
        }
    }

    public bool exists() {
        return this != null;
    }
        #endregion
        #endregion

    #endregion
}

public class SlotsSetController : MonoBehaviour {

    #region singleton
    private static SlotsSetController instance;
    /// <summary>
    /// Found lazily in the scene the first time it is read, then cached.
    /// </summary>
    public static SlotsSetController Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<SlotsSetController>();
            }
            return instance;
        }
    }
    #endregion

    private LevelData levelSelected = null;
    public LevelData LevelSelected {
        get { return levelSelected; }
        set { levelSelected = value; }
    }

    [SerializeField]
    private SlotSet selected = null;
    public SlotSet Selected {
        get { return selected; }
        set {
            selected = value;
            if (selected != null) {
            }
        }
    }

    private List<SlotSet> slots;
    /// <summary>
    /// Built once from this object's child SlotSets, in hierarchy order. Later changes to the
    /// children are not picked up.
    /// </summary>
    public List<SlotSet> Slots {
        get {
            if (slots == null) {
                slots = new List<SlotSet>(this.transform.GetComponentsInChildren<SlotSet>());
            }
            return slots;
        }
    }

    private UnitsInventory unitsInventory;

    void Awake() {
        Clean();
    }

    /// <summary>
    /// Empty slots are skipped, so list positions need not match slot positions. Fixed slots
    /// produce a FixedUnitDetail that keeps their level.
    /// </summary>
    public List<UnitDetail> getUnitsToSend() {
        List<UnitDetail> lst = new List<UnitDetail>(Slots.Count);
        foreach (SlotSet s in Slots) {
            if (s.ZombieEntity != null) {
                lst.Add(s.IsFixed ?
                    new FixedUnitDetail(s.ZombieEntity, s.Remaining, s.UnitLevel) : // IsFixed case
                    new UnitDetail(s.ZombieEntity, s.Remaining)); // else
            }
        }
        return lst;
    }

    /// <summary>
    /// Fills slots in order while the list has items and stops at the first slot with no entry,
    /// leaving the remaining slots as they were. Every slot is set as non-fixed.
    /// </summary>
    public void setUnitsToSend(List<UnitDetail> list) {
        SlotSet s;
        for (int i = 0; i < slots.Count; i++) {
            s = slots[i];
            if (list.Count > i) {
                s.setUnitDetail(list[i]);
            }
            else {
                break;
            }
        }
    }

    public void Clean() {
        LevelData lvlData = LevelData.getSelectedLevel();
        int fixedSlots = lvlData.FixedSlots;

        // Six slots are processed, so Slots must hold at least six children. For example, with
        // FixedSlots 4, slots 0 to 3 are emptied, which also unlocks them, and slots 4 and 5 are
        // locked and hidden.
        int size = 6;
        SlotSet s;
        for (int i = 0; i < size; i++) {
            s = Slots[i];
            if (i < fixedSlots) {
                s.setEmpty();
            }
            else {
                s.Locked = true;
                s.gameObject.SetActive(false);
            }
        }
        // Resets the running totals so they match the now-empty slots.
        UnitsToSendController.Instance.TotalUnitsToSend = 0;
        UnitsToSendController.Instance.TotalUnitWeightToSend = 0;
    }
}
