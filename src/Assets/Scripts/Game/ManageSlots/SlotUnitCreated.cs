/*
 * Renders one unit slot: name, count, a level badge, an idle or empty icon and a background chosen
 * by the unit's element. SetUnitDetail is the main entry; it sets the entity, lock state, Amount
 * (which redraws through UpdateGraphics) and UnitLevel (which picks the badge). Slots with autoset
 * fill themselves in Initialize from the inventory, less what the matching SlotSet still holds.
 * Start subscribes to ImprovementSuscriptor so a level-up of the shown entity refreshes the badge.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SlotUnitCreated : MonoBehaviour, ImprovementSuscriptor.IUnitImprovement {


    /// <summary>
    /// Sprites assigned in the inspector: one per element, a normal one for other elements and an
    /// empty one for slots without an entity.
    /// </summary>
    [System.Serializable]
    public class BackgroundTypes
    {
        [SerializeField]
        Sprite normal;
        [SerializeField]
        Sprite empty;
        [SerializeField]
        Sprite fire;
        [SerializeField]
        Sprite lightning;
        [SerializeField]
        Sprite ice;

        public Sprite Normal
        {
            get
            {
                return normal;
            }
        }

        public Sprite Empty
        {
            get
            {
                return empty;
            }
        }

        public Sprite Fire
        {
            get
            {
                return fire;
            }
        }

        public Sprite Lightning
        {
            get
            {
                return lightning;
            }
        }

        public Sprite Ice
        {
            get
            {
                return ice;
            }
        }
    }

    public EntityData entityRelated;
    public Image background;
    public Image icon;
    public Text nameTxt;

    [SerializeField]
    protected bool autoset;
    [SerializeField]
    int amount;
    [SerializeField]
    Text amountTxt;

    [SerializeField]
    int unitLevel;
    [SerializeField]
    Image lvlImg;
    [SerializeField]
    UnitLvlSprites lvlConfig;

    [SerializeField]
    GameObject amountContainer;

    [SerializeField]
    BackgroundTypes backgroundTypes;

    /// <summary>
    /// Reference image whose sprite and rect the icon is reset to at each redraw.
    /// </summary>
    [SerializeField]
    RectTransform imageRefRectTransform;
    [SerializeField]
    SlotsSetController slotSetController;

    bool locked;

    void Start()
    {
        ImprovementSuscriptor.Instance.addObserver(this);
    }


    public virtual int Amount
    {
        get
        {
            return amount;
        }

        set
        {
            amount = value;
            amountTxt.text = amount.ToString();
            UpdateGraphics();
        }
    }

    public int UnitLevel
    {
        get
        {
            return unitLevel;
        }

        set
        {
            unitLevel = value;
            lvlImg.gameObject.SetActive(true);

            // The badge shows the max sprite when the level equals the entity's max (5 when no
            // entity is set), otherwise the sprite for levels 1 to 4; any other value hides it.
            // Example: max 3 and level 3 give lvlMaxSpr, max 5 and level 3 give lvl3Spr, and level
            // 0 hides the badge.
            int maxLevel = (entityRelated != null) ? GameProgress.getGameProgress().getUnitLevelMax(entityRelated) : 5;
            if(unitLevel > 0 && maxLevel == unitLevel)
            {
                lvlImg.sprite = lvlConfig.lvlMaxSpr;
            }
            else
            {
                switch(unitLevel)
                {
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
    }

    public SlotsSetController SlotSetController
    {
        get
        {
            // Looked up once with FindObjectOfType when none was assigned in the inspector; stays
            // null if the scene has none.
            if (slotSetController == null)
            {
                slotSetController = FindObjectOfType<SlotsSetController>() ;
            }
            return slotSetController;
        }
    }

    /// <summary>
    /// Acts only when autoset is on. Example: 5 units in the inventory and a matching SlotSet with
    /// Remaining 2 show 3. The count label is then hidden.
    /// </summary>
    public virtual void Initialize()
    {
        if (autoset )
        {
            if(entityRelated != null )
            {
                // The subtraction works on the Clone() result, not on the object the inventory
                // returned.
                UnitDetail unitDetail = (UnitDetail)UnitsInventory.getUnitsInventory().getUnitDetailFor(entityRelated).Clone();
                SlotSet slotSet = getSlotSetForGivenEntity(entityRelated);
                if(slotSet != null)
                {
                    unitDetail.Quantity -= slotSet.Remaining;
                }

                SetUnitDetail(unitDetail);
                amountContainer.SetActive(false);
            }
            else
            {
                SetUnitDetail(null);
            }            
        }
    }

    public void SetUnitDetail(UnitDetail unitDetail)
    {
        
        if (unitDetail != null)
        {
            nameTxt.text = unitDetail.EntityDataRelated.NameToDisplay;
            entityRelated = unitDetail.EntityDataRelated;
            // Locked and entityRelated must be set before Amount, because Amount redraws through
            // UpdateGraphics, which reads both.
            Locked = UnitLocks.getUnitLocks().isLocked(entityRelated);
            Amount = unitDetail.Quantity;
            // Locked units get level 0, which hides the badge.
            UnitLevel = (Locked) ? 0 : GameProgress.getGameProgress().getUnitLevelNro(entityRelated);
        }
        else
        {
            // Only the count is reset; entityRelated keeps any earlier value, so the empty
            // background appears only when no entity was ever set.
            Amount = 0;
        }
    }

    public virtual bool Locked
    {
        get
        {
            return locked;
        }

        set
        {
            locked = value;
        }
    }

    void UpdateGraphics()
    {
        if (entityRelated == null)
        {
            icon.enabled = false;
            background.sprite = backgroundTypes.Empty;
        }
        else
        {
            icon.enabled = true;
            // Icon sprite and rect are reset from the reference first, so each redraw starts from
            // the same base instead of the previous redraw's result.
            icon.sprite = imageRefRectTransform.GetComponent<Image>().sprite;
            GUIUtils.copyRectTransform(imageRefRectTransform, icon.rectTransform);

            // The idle icon needs a positive count and an unlocked unit; otherwise the empty icon
            // is shown.
            if (Amount > 0 && !Locked)
            {
               GUIUtils.changeSpriteKeepingProportions(icon, entityRelated.Icon.IconIdle);
            }
            else
            {
                GUIUtils.changeSpriteKeepingProportions(icon, entityRelated.Icon.IconEmpty);
            }

            // Elements other than fire, electric and ice fall back to the normal background.
            switch (entityRelated.EntityRelated.Element)
            {
                case Element.FIRE:
                    background.sprite = backgroundTypes.Fire;
                    break;
                case Element.ELECTRIC:
                    background.sprite = backgroundTypes.Lightning;
                    break;
                case Element.ICE:
                    background.sprite = backgroundTypes.Ice;
                    break;
                default:
                    background.sprite = backgroundTypes.Normal;
                    break;
            }
        }
        

    }

    /// <summary>
    /// Returns the first SlotSet whose ZombieEntity equals the entity, or null when none does.
    /// </summary>
    public SlotSet getSlotSetForGivenEntity(EntityData entity)
    {
        List<SlotSet> slotSets = SlotSetController.Slots;
        foreach(SlotSet slotSet in slotSets)
        {
            if(slotSet.ZombieEntity == entity)
            {
                return slotSet;
            }
        }
        return null;

    }

    public void OnInfoClicked()
    {
        UnitInfoController unitInfoController = GameManager.Instance.UnitInfoController;
        unitInfoController.Open(entityRelated);
    }

    public void OnUnitSelected(EntityData unitSelected)
    {
        
    }

    public void OnUnitLeveledUp(EntityData unitLeveledUp)
    {
        // Only the slot showing the leveled-up entity refreshes its badge.
        if(unitLeveledUp == entityRelated)
        {
            UnitLevel = GameProgress.getGameProgress().getUnitLevelNro(entityRelated);
        }
    }

    public bool exists()
    {
        return this != null;
    }
}
