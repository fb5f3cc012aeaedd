/*
 * One queue slot in the breeding screen: it shows which entity is being bred, how many, and a
 * countdown that Update lowers every frame. A slot is empty, filled through SetEntity, or locked;
 * SetLocked and SetUnlocked both clear it first. Cancel hands the slot's count back to the
 * resource and unit inventories before clearing it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotBuildingUnit2 : MonoBehaviour {
    [SerializeField]
    EntityData entityRelated;
    [SerializeField]
    Button cancelBtn;
    [SerializeField]
    Image backgroundImg;
    [SerializeField]
    Image icon;
    [SerializeField]
    Text buildingTxt;
    [SerializeField]
    Text timeLeftTxt;
    [SerializeField]
    Image amountBackgroundImg;
    [SerializeField]
    Image lockedImg;
    [SerializeField]
    RectTransform iconRefRectTransform;
    [SerializeField]
    Sprite neutralContainerSpr;
    [SerializeField]
    Sprite fireContainerSpr;
    [SerializeField]
    Sprite iceContainerSpr;
    [SerializeField]
    Sprite electricContainerSpr;

    int buildingNro;
    float timeLeft;
    /// <summary>
    /// Serialized so a slot can start locked; at run time only SetLocked and SetUnlocked change it.
    /// </summary>
    [SerializeField]
    bool locked;

    ResourcesInventory resourcesInventory;

    public EntityData EntityRelated
    {
        get
        {
            return entityRelated;
        }
    }

    public int BuildingNro
    {
        set
        {
            buildingNro = value;
            buildingTxt.text = buildingNro.ToString();
        }
        get
        {
            return buildingNro;
        }
    }

    public float TimeLeft
    {
        set
        {
            timeLeft = value;
            timeLeftTxt.text = StringUtils.parseTime(Mathf.Ceil(timeLeft));
        }
        get
        {
            return timeLeft;
        }
    }

    public bool Locked
    {
        get
        {
            return locked;
        }
    }

    void Start()
    {
        resourcesInventory = ResourcesInventory.getResourcesInventory();
    }

    void Update()
    {
        if (TimeLeft > 0.0f)
        {
            // Counts down by frame time and stops at zero, so TimeLeft never goes negative and the
            // text stops changing there.
            TimeLeft = Mathf.Max(TimeLeft - Time.deltaTime, 0.0f);
        }
    }

    // WARN: No cambia la entidad del slot, si es que ya no está vacio!
    public void SetEntity(EntityData entity, float timeLeft, int amount = 1)
    {
        // Only an empty slot takes a new entity; a slot already holding the same entity has its
        // count replaced by amount, not added to, and a different entity leaves the slot
        // unchanged.
        if (entityRelated == null)
        {
            // Si esta vacio, setear entidad
            entityRelated = entity;
            // Fire, ice and electric elements each get their own container sprite; any other
            // element uses the neutral one.
            backgroundImg.sprite = entity.EntityRelated.Element == Element.FIRE ? fireContainerSpr :
                                   entity.EntityRelated.Element == Element.ICE ? iceContainerSpr :
                                   entity.EntityRelated.Element == Element.ELECTRIC ? electricContainerSpr :
                                   neutralContainerSpr;
            icon.enabled = true;
            icon.sprite = iconRefRectTransform.GetComponent<Image>().sprite;
            GUIUtils.copyRectTransform(iconRefRectTransform, icon.rectTransform);
            GUIUtils.changeSpriteKeepingProportions(icon, entityRelated.Icon.IconIdle);
            cancelBtn.gameObject.SetActive(true);
            BuildingNro = amount;
            amountBackgroundImg.gameObject.SetActive(true);
            TimeLeft = timeLeft;
        }
        else if (entity == EntityRelated)
        {
            // si no esta vacio pero coinciden los tipo, actualizar cantidad
            BuildingNro = amount;
            TimeLeft = timeLeft;
        }
        else
        {
            // si no esta vacio y no coinciden los tipos,
            // WARN: No se deberia llamar por el SlotBuildingController2
        }
    }

    public void SetEmpty()
    {
        entityRelated = null;
        backgroundImg.sprite = neutralContainerSpr;
        icon.enabled = false;
        cancelBtn.gameObject.SetActive(false);
        BuildingNro = 0;
        amountBackgroundImg.gameObject.SetActive(false);
        TimeLeft = 0f;
        // Written after the TimeLeft setter, which would otherwise leave a formatted zero time in
        // the text.
        timeLeftTxt.text = "--:--:--";
    }

    public void SetLocked()
    {
        SetEmpty();
        lockedImg.enabled = true;
        locked = true;
    }

    public void SetUnlocked()
    {
        SetEmpty();
        lockedImg.enabled = false;
        locked = false;
    }

    public bool IsEmpty()
    {
        return EntityRelated == null;
    }

    public void Cancel()
    {
        // Revert resources
        resourcesInventory.cancelBuy(EntityRelated, BuildingNro);
        // Cancel being built entity!
        UnitsInventory.getUnitsInventory().cancelBuild(EntityRelated, BuildingNro);
        // Cleared last, because the two inventory calls above read EntityRelated and BuildingNro,
        // which SetEmpty resets. resourcesInventory is cached in Start, so Cancel relies on Start
        // having run.
        SetEmpty();
    }
}
