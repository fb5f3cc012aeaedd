/*
 * Shows one unit requirement as the unit's icon and a required level, tinting both red when the
 * requirement is not met. Setting Entity or Level updates the image or text at once. From Start it
 * listens to ImprovementSuscriptor, and it re-checks through GameProgress whenever its own entity
 * levels up.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitRequirementController : MonoBehaviour, ImprovementSuscriptor.IUnitImprovement {
    [SerializeField]
    private Image entityImg;
    private EntityData entity;

    [SerializeField]
    private Text levelTxt;
    private int level;

    [SerializeField]
    private Transform levelContainer;

    public EntityData Entity {
        get {
            return entity;
        }

        // Dereferences value.Icon, so assigning null throws; the image is resized to the sprite's
        // native size.
        set {
            entity = value;
            entityImg.sprite = entity.Icon.IconIdle;
            entityImg.SetNativeSize();
        }
    }

    public int Level {
        get {
            return level;
        }

        set {
            level = value;
            levelTxt.text = level.ToString();
        }
    }

    void Start() {
        ImprovementSuscriptor.Instance.addObserver(this);
    }

    /// <summary>
    /// Also resets both colors to white when passed, so a requirement can change back from red.
    /// </summary>
    public void SetPassed(bool passed) {
        if (!passed) {
            levelTxt.color = Color.red;
            entityImg.color = Color.red;
        }
        else {
            levelTxt.color = Color.white;
            entityImg.color = Color.white;
        }
    }

    public void OnUnitSelected(EntityData unitSelected) {

    }

    public void OnUnitLeveledUp(EntityData unitLeveledUp) {
        if (unitLeveledUp == entity) {
            GameProgress gameProgress = GameProgress.getGameProgress();
            // Finds this entity's improvement at the stored level and shows whether GameProgress
            // reports it reached.
            SetPassed(gameProgress.isUnitImprovementReached(gameProgress.getUnitImprovementByLevel(entity, level)));
        }
    }

    public bool exists() {
        return this != null;
    }
}
