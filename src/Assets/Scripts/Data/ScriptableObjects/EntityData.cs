/*
 * Describes one deployable entity as a ScriptableObject: the Entity it spawns, a preview object,
 * build time, resource costs, bonus values, icons, a deploy sound event, display texts and a sort
 * order. Most properties just expose serialized fields. Weight instead reads and writes the linked
 * Entity. The two description properties translate their stored key through the current language
 * on every read, while their setters store the lookup key. A static helper gathers every
 * EntityData instance Unity currently has loaded.
 */
using System;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

public class EntityData : ScriptableObject
{
    [Serializable]
    public class DeployInfo
    {
        /// <summary>
        /// FLOOR is zero, so it is the value when neither bit is set, while ZOMBIE and HUMAN can be
        /// combined into 3.
        /// </summary>
        [Flags]
        public enum DeployType
        {
            FLOOR = 0,
            ZOMBIE = 1,
            HUMAN = 2
        }


        [EnumFlag]
        public DeployType deployType;

        public bool line = true;
    }

    [Serializable]
    public class IconData
    {
        [SerializeField]
        private Sprite iconIdle;

        [SerializeField]
        private Sprite iconSelection;

        [SerializeField]
        private Sprite iconEmpty;
        
        public Sprite IconIdle
        {
            get
            {
                return iconIdle;
            }

            set
            {
                iconIdle = value;
            }
        }

        public Sprite IconSelection
        {
            get
            {
                return iconSelection;
            }

            set
            {
                iconSelection = value;
            }
        }

        public Sprite IconEmpty
        {
            get
            {
                return iconEmpty;
            }

            set
            {
                iconEmpty = value;
            }
        }
    }

    [SerializeField]
    private Entity entityRelated;

    [SerializeField]
    private GameObject previsualizationEntity;
    
    [SerializeField]
    private float buildingTime;

    [SerializeField]
    private List<ResourceDetail> resourceDetails;

    [SerializeField]
    private BonusData bonusDataDetail;

    [SerializeField]
    private IconData icon;

    /// <summary>
    /// Holds an FMOD event reference picked in the inspector through EventRef.
    /// </summary>
    [SerializeField]
    [EventRef]
    private string deployEvent;

    [SerializeField] private string nameToDisplay;
        
    [SerializeField]
    private string specialDescriptionLink;

    [SerializeField]
    private string descriptionLink;

    [SerializeField]
    private int sortOrder;

    [SerializeField]
    private DeployInfo deployInfoData;

    public Entity EntityRelated
    {
        get { return entityRelated; }
        set { entityRelated = value; }
    }
    
    /// <summary>
    /// Weight has no field of its own and passes straight through to EntityRelated, so
    /// entityRelated must be assigned before it is used.
    /// </summary>
    public int Weight
    {
        get { return EntityRelated.Weight; }
        set { EntityRelated.Weight = value; }
    }

    public GameObject PrevisualizationEntity
    {
        get
        {
            return previsualizationEntity;
        }

        set
        {
            previsualizationEntity = value;
        }
    }

    public float BuildingTime
    {
        get
        {
            return buildingTime;
        }

        set
        {
            buildingTime = value;
        }
    }

    public List<ResourceDetail> ResourceDetails
    {
        get
        {
            return resourceDetails;
        }
    }

    public BonusData BonusDataDetail
    {
        get
        {
            return bonusDataDetail;
        }

        set
        {
            bonusDataDetail = value;
        }
    }

    public IconData Icon
    {
        get { return icon; }

        set { icon = value; }
    }

    public string DeployEvent
    {
        get
        {
            return deployEvent;
        }
    }

    public string NameToDisplay
    {
        get { return nameToDisplay; }
        set { nameToDisplay = value; }
    }

    /// <summary>
    /// The getter translates specialDescriptionLink through the active Lang on each read, but the
    /// setter stores the given string as the key. Writing a translated text and reading it back
    /// therefore looks that text up as a key.
    /// </summary>
    public string SpecialDescription
    {
        get
        {
            Lang lang = LanguageManager.Instance.GetLang();
            return lang.getString(specialDescriptionLink);
        }
        set { specialDescriptionLink = value; }
    }

    public string Description
    {
        get
        {
            Lang lang = LanguageManager.Instance.GetLang();
            return lang.getString(descriptionLink);
        }
        set { descriptionLink = value; }
    }

    public int SortOrder
    {
        get
        {
            return sortOrder;
        }
    }

    public DeployInfo DeployInfoData
    {
        get
        {
            return deployInfoData;
        }
    }

    /// <summary>
    /// FindObjectsOfTypeAll returns every loaded instance, including ones outside any scene, so the
    /// result depends on which assets are in memory at the time.
    /// </summary>
    public static List<EntityData> GetAllEntitiesData()
    {
        return new List<EntityData>(Resources.FindObjectsOfTypeAll<EntityData>());
    }
}
