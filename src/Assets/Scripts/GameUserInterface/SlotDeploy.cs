/*
 * A deploy-bar slot that holds one unit type and a count of units left. Selecting it through its
 * Toggle makes it the SlotsDeployController's Selected slot, and CreateZombie spawns the unit's
 * prefab onto the slot's Line while lowering the count and the inventory. A drag goes through
 * OnDrag, then Update calls drag each frame, then OnEndDrag, which calls deploy on the LineButton
 * under the pointer unless the pointer is released over a slot. Start registers for
 * OnEndPointReached and OnGameFinished. OnEndPointReached raises Replenish when a unit of this
 * slot's type reaches the end point.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using FMODUnity;

public class SlotDeploy : MonoBehaviour
{
	[SerializeField]
	private GameObject zombie;
	/// <summary>
	/// Written only through ZombieEntity, which keeps the zombie prefab in step with it.
	/// </summary>
	private EntityData zombieEntityData;
	[SerializeField]
	private int remaining = 3;
	[SerializeField]
	private int replenish;
	[SerializeField]
	private Line lineRef;
	[SerializeField]
	private bool locked;

	[SerializeField]
	private SlotsDeployController controller;

	[SerializeField]
	private GameObject slotContainer;
	[SerializeField]
	private Canvas lineCanvas;
	[SerializeField]
	private Image btnBackground;
	[SerializeField]
	private Image btnBorder;
	[SerializeField]
	private Text entityNameTxt;
	[SerializeField]
	private Image entityIconImg;
	[SerializeField]
	private Image entityIconSelectedImg;
	[SerializeField]
	private Image bonusImage;
	[SerializeField]
	private Image amountHolder;
	[SerializeField]
	private Text amountRemainingTxt;
	[SerializeField]
	private Text amountToReplenishTxt;
	[SerializeField]
	private Image lvlImg;
	[SerializeField]
	private AudioSource slotAudioSource;
	[SerializeField]
	private Transform indicatorPoint;
	[SerializeField]
	private Canvas overrideCanvas;

	/// <summary>
	/// Set by OnDrag and cleared by OnEndDrag; Update calls drag every frame while it is true.
	/// </summary>
	private bool dragging;
	private bool endDragging;
	/// <summary>
	/// Local position of the icon when the drag starts, restored by OnEndDrag so the icon snaps
	/// back.
	/// </summary>
	private Vector3 startingPosition;
	private Vector3 startingMousePosition;

	[SerializeField]
	private RectTransform imageRefRectTransform;
	[SerializeField]
	private RectTransform selectedImageRefRectTransform;
	private Toggle toggle;

	public Sprite normalBackground;
	public Sprite iceBackground;
	public Sprite fireBackground;
	public Sprite lightningBackground;
	public Sprite emptyBackground;
	public Sprite unselectedBorder;
	public Sprite selectedBorder;

	public Sprite normalAmountHolder;
	public Sprite emptyAmountHolder;
	/// <summary>
	/// Taken from the label in Awake so AddNewEntityAmount can restore it after the slot has shown
	/// the empty colour.
	/// </summary>
	private Color normalSlotNoTextColor;
	public Color emptySlotNoTextColor;

	private int unitLevel;
	[SerializeField]
	private UnitLvlSprites lvlConfig;

	/// <summary>
	/// The running scale tween, or null. It is completed before a new one starts, so two scale
	/// tweens never fight over the container.
	/// </summary>
	private Tween currentTween;

	public GameObject Zombie { get { return zombie; } }
	public EntityData ZombieEntity { 
		get {
			return zombieEntityData;
		}
		// Assigning null also clears zombie. A non-null value must have a non-null EntityRelated.
		set {
			zombieEntityData = value;
			if (zombieEntityData != null) {
				zombie = zombieEntityData.EntityRelated.gameObject;
			} else {
				zombie = null;
			}
		}
	}

	public int Remaining {
		get { return remaining; }
		// The setter is private, so the count only changes inside this class, and each write
		// refreshes the label.
		private set { 
			remaining = value; 
			amountRemainingTxt.text = value.ToString();
		} 
	}

	public int Replenish {
		get { return replenish; }
		set { 
			replenish = value; 
			// Zero or a negative value shows an empty label instead of a number.
			if (value > 0) {
				amountToReplenishTxt.text = value.ToString();
			} else {
				amountToReplenishTxt.text = string.Empty;
			}
		} 
	}

	public Line LineRef {
		get { return lineRef; }
		set { lineRef = value; }
	}

	public bool Locked { 
		get { return locked; }
		set { locked = value; }
	}

	public AudioSource SlotAudioSource
	{ 
		get { 
			// Looked up on the same GameObject on first use if it was not assigned in the
			// Inspector.
			if (slotAudioSource == null) {
				slotAudioSource = GetComponent<AudioSource>();
			}
			return slotAudioSource;
		} 
	}

	public Transform IndicatorPoint { get { return indicatorPoint; } }

	public Toggle Toggle { 
		get { return toggle; }
	}

	public int UnitLevel { 
		get { return unitLevel; }
		// Shows the level badge. The top level comes from GameProgress, or is 5 when the slot is
		// empty. Reaching the top level shows the max sprite even below 5, e.g. a top level of 3
		// with level 3 shows lvlMaxSpr and not lvl3Spr. Level 0 or anything else outside 1–5 hides
		// the badge.
		set { 
			unitLevel = value;
			lvlImg.gameObject.SetActive(true);
			int maxLvl = ZombieEntity == null ? 5 : GameProgress.getGameProgress().getUnitLevelMax(ZombieEntity);
			if (unitLevel > 0 && maxLvl == unitLevel) {
				lvlImg.sprite = lvlConfig.lvlMaxSpr;
				return;
			}
			switch (unitLevel) {
			case 1:
				lvlImg.sprite = lvlConfig.lvl1Spr;
				break;
			case 2:
				lvlImg.sprite = lvlConfig.lvl2Spr;
				break;
			case 3:
				lvlImg.sprite = lvlConfig.lvl3Spr;
				break;
			case 4:
				lvlImg.sprite = lvlConfig.lvl4Spr;
				break;
			case 5:
				lvlImg.sprite = lvlConfig.lvlMaxSpr;
				break;
			default:
				lvlImg.gameObject.SetActive(false);
				break;
			}
		} 
	}

	void Awake ()
	{
		// Awake runs before Start, so Toggle and the normal text colour are ready before any setup
		// call.
		toggle = GetComponentInChildren<Toggle>();
		normalSlotNoTextColor = amountRemainingTxt.color;
	}

	void Start () {
		//Force load for UI correct spawn size
		lvlImg.gameObject.SetActive(!lvlImg.gameObject.activeSelf);
		lvlImg.gameObject.SetActive(!lvlImg.gameObject.activeSelf);

		if (ZombieEntity == null) {
			entityIconImg.enabled = false;
			entityNameTxt.enabled = false;
			amountHolder.gameObject.SetActive(false);
		}

		// Observers are matched by method name, so these strings must stay equal to the handler
		// names below.
		NotificationCenterCS.DefaultCenter.AddObserver(this, "OnEndPointReached");
		NotificationCenterCS.DefaultCenter.AddObserver(this, "OnGameFinished");
	}

	void Update () {
		if (dragging)
		{
			drag();
		}
	}

	/// <summary>
	/// Clears the unit before resetting the level, so UnitLevel works against a top level of 5, and
	/// level 0 hides the badge.
	/// </summary>
	public void setEmpty() {
		amountHolder.gameObject.SetActive(true);

		Remaining = 0;
		ZombieEntity = null;
		btnBackground.sprite = normalBackground;
		btnBackground.gameObject.SetActive(true);
		amountHolder.gameObject.SetActive (false);
		gameObject.GetComponentInChildren<Toggle> ().interactable = true;
		entityIconImg.enabled = false;
		entityIconSelectedImg.enabled = false;
		entityNameTxt.text = string.Empty;
		entityNameTxt.enabled = false;
		UnitLevel = 0;
		Locked = false;
	}

	public void setUnitDetail(UnitDetail unitDetail) {
		gameObject.SetActive(true);
		amountHolder.gameObject.SetActive (true);

		// The background sprite follows the unit's element; any element not listed uses the normal
		// background.
		switch (unitDetail.EntityDataRelated.EntityRelated.Element)
		{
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

		Remaining = unitDetail.Quantity;
		amountHolder.sprite = normalAmountHolder;
		ZombieEntity = unitDetail.EntityDataRelated;
		//If zombie is pooled, we have to initialize it for use in game
		if (ZombieEntity.EntityRelated is IPoolUser || ZombieEntity.EntityRelated.Controller is IPoolUser) {
			// Uses the entity itself when it implements IPoolUser, otherwise its controller.
			IPoolUser poolUser = ZombieEntity.EntityRelated is IPoolUser ? (IPoolUser) ZombieEntity.EntityRelated : (IPoolUser)ZombieEntity.EntityRelated.Controller;
			poolUser.InitializePool();
		}

		// Each icon first takes the reference image's sprite and rect, then gets the unit sprite
		// with its proportions kept, so every unit starts from the same frame.
		entityIconImg.sprite = imageRefRectTransform.GetComponent<Image>().sprite;
		GUIUtils.copyRectTransform(imageRefRectTransform, entityIconImg.rectTransform);
		GUIUtils.changeSpriteKeepingProportions(entityIconImg, ZombieEntity.Icon.IconIdle);
		entityIconImg.enabled = true;

		entityIconSelectedImg.sprite = selectedImageRefRectTransform.GetComponent<Image>().sprite;
		GUIUtils.copyRectTransform(selectedImageRefRectTransform, entityIconSelectedImg.rectTransform);
		GUIUtils.changeSpriteKeepingProportions(entityIconSelectedImg, ZombieEntity.Icon.IconSelection);
		// The selection icon stays hidden until OnSlotSelected(true) swaps it in.
		entityIconSelectedImg.enabled = false;
		entityNameTxt.text = ZombieEntity.NameToDisplay;
		entityNameTxt.enabled = true;

		// A fixed detail carries its own level; other details use the level saved in game
		// progress.
		if (unitDetail is FixedUnitDetail) {
			UnitLevel = ((FixedUnitDetail)unitDetail).Level;
		} else {
			UnitLevel = GameProgress.getGameProgress().getUnitLevelNro(ZombieEntity);
		}

		Locked = false;
	}

	/// <summary>
	/// Does nothing if there is no prefab or no units are left. A cellNro of 0 spawns at the line's
	/// spawn point; a positive value aims at that cell.
	/// </summary>
	public void CreateZombie(int cellNro = 0) {
		if (zombie != null && Remaining > 0)
		{
			GameObject newZombie = Instantiate(zombie, LineRef.SpawnPoint.position, Quaternion.identity);
			newZombie.transform.SetParent(LineRef.transform);
			// The name is the clone name without "(Clone)", then the line number, "_" and
			// zCounter+1, which matches the counter value after the increment below.
			newZombie.name = newZombie.name.Replace("(Clone)", string.Empty) + LineRef.LineNumber + "_" +  (LineRef.zCounter + 1);

			if (cellNro > 0) {
				LevelData levelData = FindObjectOfType<LevelLoading>().LevelSelected;
				Throwable thrownEntity = newZombie.GetComponent<Throwable>();
				// Lines is indexed with LineNumber-1, so line numbers start at 1.
				Vector3 posDisplacement = Line.calcEnemyPosition(LineRef, cellNro, levelData.Lines[LineRef.LineNumber-1].FirstCellOffset, levelData.CellSize);
				float horizontalModifier = 0;
				float verticalModifier = 0;
				Vector3 posBeforeZ = posDisplacement + new Vector3(horizontalModifier, verticalModifier, 650 - 100*LineRef.LineNumber + LineRef.zCounter++);
				// A Throwable is given a target position and tile instead of being moved; other
				// units are placed at once.
				if (thrownEntity != null) {
					thrownEntity.TargetPosition = posBeforeZ;
					thrownEntity.TargetFloorTile = LineRef.getTileByNumber(cellNro);
				} else {
					newZombie.transform.position = posBeforeZ;
				}
			} else {
				newZombie.transform.position = new Vector3(newZombie.transform.position.x, newZombie.transform.position.y,  650 - 100*LineRef.LineNumber + LineRef.zCounter++);
			}

			// Speed is read from the prefab's Entity, not from the clone's.
			newZombie.GetComponent<EntityController>().moveRight(zombie.GetComponent<Entity>().Speed);
			Entity thisEntity = newZombie.GetComponent<Entity>();
			thisEntity.PrefabName = zombie.name;
			thisEntity.CurrentLine = LineRef;
			thisEntity.EntityDataRelated = zombieEntityData;
			thisEntity.setLevel(UnitLevel);
			NotificationCenterCS.DefaultCenter.PostNotification(this, "OnUnitDeployed", new System.Collections.Hashtable { { "EntityData", zombieEntityData } });

			TutorialController.Instance.OnLineChosen();

			Remaining--;
			UnitsInventory.getUnitsInventory().removeUnit(ZombieEntity, 1);
			// When the last unit is used, the slot is switched off and deselected, and it shows
			// the empty icon, holder and text colour.
			if (Remaining <= 0) {
				Toggle.interactable = false;
				Toggle.isOn = false;
				OnSlotSelected(false);
				GUIUtils.changeSpriteKeepingProportions(entityIconImg, ZombieEntity.Icon.IconEmpty);
				amountHolder.sprite = emptyAmountHolder;
				amountRemainingTxt.color = emptySlotNoTextColor;
			}

			RuntimeManager.PlayOneShot(ZombieEntity.DeployEvent, Camera.main.transform.position);
		}
	}

	internal void AddNewEntityAmount(int quantity)
	{
		// Records whether the slot was empty before adding. Only a change from empty to positive
		// re-enables the toggle, turns it on and restores the idle visuals.
		bool setEnabled = Remaining <= 0;
		Remaining += quantity;
		UnitsInventory.getUnitsInventory().addUnitsInmediately(new UnitDetail(ZombieEntity, quantity));

		if (setEnabled && Remaining > 0)
		{
			Toggle.interactable = true;
			Toggle.isOn = true;
			GUIUtils.changeSpriteKeepingProportions(entityIconImg, ZombieEntity.Icon.IconIdle);
			amountHolder.sprite = normalAmountHolder;
			amountRemainingTxt.color = normalSlotNoTextColor;
		}
	}

	/// <summary>
	/// Ignored while dragging. A locked slot refuses selection by turning its toggle back off.
	/// Selecting scales the container to 1.3 and raises sortingOrder to 2 so it draws above the
	/// others. Deselecting only acts if this slot is the controller's Selected, and sortingOrder
	/// returns to 1 when the shrink finishes.
	/// </summary>
	public void OnSlotSelected(bool selected) {
		if (dragging) { return; }

		if (currentTween != null) {
			// Complete jumps the tween to its end and runs its OnComplete, so currentTween and
			// sortingOrder are reset before the new tween starts.
			currentTween.Complete();
		}

		if (selected) {
			if (Locked) {
				Toggle.isOn = false;
				entityIconImg.enabled = false;
				return;
			}
			if (ZombieEntity != null) {
				controller.Selected = this;
				entityIconImg.enabled = false;
				entityIconSelectedImg.enabled = true;
				currentTween = slotContainer.transform.DOScale(1.3f, 0.5f).SetEase(Ease.OutElastic).OnComplete (delegate ()
				{
					currentTween = null;
				});
				overrideCanvas.sortingOrder = 2;
				TutorialController.Instance.OnZombieChosen();
				btnBorder.sprite= selectedBorder;
			}
		} else if (controller.Selected == this) {
			controller.Selected = null;
			entityIconImg.enabled = true;
			entityIconSelectedImg.enabled = false;
			btnBorder.sprite = unselectedBorder;
			currentTween = slotContainer.transform.DOScale(1f, 0.5f).SetEase(Ease.InOutElastic).OnComplete (delegate ()
				{
					currentTween = null;
					overrideCanvas.sortingOrder = 1;
				});
		}
	}
	/// <summary>
	/// No drag starts for an empty slot, a slot with no units, or a finished game. Dragging an
	/// unselected slot deselects the current one and turns this toggle on.
	/// </summary>
	public void OnDrag()
	{
		if (ZombieEntity == null || Remaining <= 0 || GameManager.Instance.IsFinished)
		{
			return;
		}
		if (controller.Selected == this)
		{
			startingPosition = entityIconSelectedImg.transform.localPosition;
		}
		else
		{
			startingPosition = entityIconSelectedImg.transform.localPosition;
			if (controller.Selected != null)
			{
				controller.Selected.OnSlotSelected(false);
			}
			Toggle.isOn = true;
		}
		dragging = true;
		startingMousePosition = Input.mousePosition;
	}

	/// <summary>
	/// Puts the dragged icon back, then cancels the deploy if the pointer is over any slot's icons
	/// or background.
	/// </summary>
	public void OnEndDrag()
	{
		if (ZombieEntity == null || Remaining <= 0) { return; }

		dragging = false;
		Vector3 startPos;
		if (controller.Selected == this)
		{
			startPos = entityIconSelectedImg.transform.position;
			entityIconSelectedImg.transform.localPosition = startingPosition;
		}
		else
		{
			startPos = entityIconImg.transform.position;
			entityIconImg.transform.localPosition = startingPosition;
		}
		Toggle.isOn = true;

		PointerEventData pointerData = new PointerEventData(EventSystem.current) {
			position = Input.mousePosition
		};
		List<RaycastResult> results = new List<RaycastResult>();
		// Clears the EventSystem selection, which removes the LineButton highlight that drag set
		// with Button.Select.
		EventSystem.current.SetSelectedGameObject(null);
		foreach (SlotDeploy slot in controller.Slots)
		{
			slot.overrideCanvas.GetComponent<GraphicRaycaster>().Raycast(pointerData, results);
			foreach (RaycastResult r in results)
			{
				if (r.gameObject == slot.entityIconImg.gameObject ||
				    r.gameObject == slot.entityIconSelectedImg.gameObject ||
				    r.gameObject == slot.btnBackground.gameObject)
				{
					return;
				}
			}
			// The results list is reused, so it is cleared before the next slot's raycast.
			results.Clear ();
		}

		lineCanvas.GetComponent<GraphicRaycaster>().Raycast(pointerData, results);
		foreach (RaycastResult r in results)
		{
			LineButton lb = r.gameObject.GetComponent<LineButton>();
			if (lb != null)
			{
				// Only the first LineButton hit is deployed.
				lb.deploy();
				break;
			}
		}
	}

	/// <summary>
	/// Moves the active icon to the pointer's world position while keeping the slot's z. It then
	/// selects the LineButton under the pointer so it shows highlighted during the drag.
	/// </summary>
	public void drag()
	{
		Vector2 worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		if (controller.Selected == this)
		{
			entityIconSelectedImg.transform.position = new Vector3(worldPos.x, worldPos.y, transform.position.z);
		}
		else
		{
			entityIconImg.transform.position = new Vector3(worldPos.x, worldPos.y, transform.position.z);
		}
	
		PointerEventData pointerData = new PointerEventData(EventSystem.current) {
			position = Input.mousePosition
		};
		
		List<RaycastResult> results = new List<RaycastResult>();

		lineCanvas.GetComponent<GraphicRaycaster>().Raycast(pointerData, results);
		foreach (RaycastResult r in results)
		{
			LineButton lb = r.gameObject.GetComponent<LineButton>();
			if (lb != null)
			{
				lb.GetComponent<Button>().Select ();
				break;
			}
		}
	}

	public void deselect() {
		this.Toggle.isOn = false;
	}

	public void RestoreZombie() {
		Replenish++;
	}

	public void OnEndPointReached(NotificationCenterCS.Notification notification) {
		// The sender must have an Entity component. EntityData is compared by reference.
		EntityData endPointZombie = notification.sender.GetComponent<Entity>().EntityDataRelated;
		if(endPointZombie == ZombieEntity) {
			RestoreZombie();
		}
	}

	public void OnGameFinished()
	{
		// Remaining is left as it is; only the toggle and the visuals change to the empty state.
		if (ZombieEntity == null) { return; }
		Toggle.interactable = false;
		OnSlotSelected(false);
		GUIUtils.changeSpriteKeepingProportions(entityIconImg, ZombieEntity.Icon.IconEmpty);
		amountHolder.sprite = emptyAmountHolder;
	}

	/// <summary>
	/// Needs a unit in the slot, because ZombieEntity is read without a null check.
	/// </summary>
	public bool isLineDeploy() {
		return ZombieEntity.DeployInfoData.line;
	}
}
