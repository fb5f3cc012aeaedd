/*
 * Shows the selected unit's stats for its current level and the next one in two panels of text
 * fields. Start subscribes to ImprovementSuscriptor; a selection stores the entity and redraws,
 * and a level-up of that same entity redraws again.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitImprovementInfo : MonoBehaviour, ImprovementSuscriptor.IUnitImprovement
{
    /// <summary>
    /// Text fields for one column of stats, assigned in the inspector and exposed read-only.
    /// </summary>
    [System.Serializable]
    public class UnitParametersByLevel
    {
        [SerializeField]
        Text levelTxt;
        [SerializeField]
        Text speedTxt;
        [SerializeField]
        Text damageTxt;
        [SerializeField]
        Text lifeTxt;
        [SerializeField]
        Text rangeTxt;
        [SerializeField]
        Text aspdTxt;
        
        public Text LevelTxt
        {
            get
            {
                return levelTxt;
            }
        }

        public Text SpeedTxt
        {
            get
            {
                return speedTxt;
            }
        }

        public Text DamageTxt
        {
            get
            {
                return damageTxt;
            }
        }

        public Text LifeTxt
        {
            get
            {
                return lifeTxt;
            }
        }

        public Text RangeTxt
        {
            get
            {
                return rangeTxt;
            }
        }

        public Text AspdTxt
        {
            get
            {
                return aspdTxt;
            }
        }
    }

    public UnitParametersByLevel currentLevelPanel;

    
    /// <summary>
    /// Filled from the next improvement, or with dashes when there is none.
    /// </summary>
    public UnitParametersByLevel nextLevelPanel;

    public EntityData entitySelected;

    GameProgress gameProgress;
    
   
	// Use this for initialization
	void Start () {
	
        ImprovementSuscriptor.Instance.addObserver(this);
        gameProgress = GameProgress.getGameProgress();
    }

    public void OnUnitSelected(EntityData unitSelected)
    {
        entitySelected = unitSelected;
        
        updateData();
    }

    public void OnUnitLeveledUp(EntityData unitLeveledUp)
    {
        if(unitLeveledUp == entitySelected)
        {
            updateData();
        }
    }

    /// <summary>
    /// Needs entitySelected to be set, as OnUnitSelected does before calling it. Formats pad with
    /// zeros: level 3 shows "Level: 03", damage 7 shows "Damage: 007", a speed of 2 shows "Speed:
    /// 2.0"; values wider than the pattern, such as life 1200, show in full.
    /// </summary>
    public void updateData()
    {        
        UnitImprovement currentImprovement = gameProgress.getCurrentUnitImprovementByEntity(entitySelected);
        currentLevelPanel.LevelTxt.text = "Level: " + currentImprovement.Level.ToString("00");
        currentLevelPanel.SpeedTxt.text = "Speed: " + currentImprovement.Speed.ToString("0.0");
        currentLevelPanel.DamageTxt.text = "Damage: " + currentImprovement.Damage.ToString("000");
        currentLevelPanel.LifeTxt.text = "Life: " + currentImprovement.Life.ToString("000");
        currentLevelPanel.RangeTxt.text = "Range: " + currentImprovement.Range.ToString("0.0");
        // HitRate gets a per-second label, so 1.5 reads "ASPD: 1.5/sec".
        currentLevelPanel.AspdTxt.text = "ASPD: " + currentImprovement.HitRate.ToString("0.0") + "/sec";

        UnitImprovement nextImprovement = gameProgress.getNextUnitImprovementByEntity(entitySelected);
        // When GameProgress has no next improvement, every next-level field shows a dash instead
        // of a number.
        if(nextImprovement != null)
        {
            nextLevelPanel.LevelTxt.text = "Level: " + nextImprovement.Level.ToString("00");
            nextLevelPanel.SpeedTxt.text = "Speed: " + nextImprovement.Speed.ToString("0.0");
            nextLevelPanel.DamageTxt.text = "Damage: " + nextImprovement.Damage.ToString("000");
            nextLevelPanel.LifeTxt.text = "Life: " + nextImprovement.Life.ToString("000");
            nextLevelPanel.RangeTxt.text = "Range: " + nextImprovement.Range.ToString("0.0");
            nextLevelPanel.AspdTxt.text = "ASPD: " + nextImprovement.HitRate.ToString("0.0") + "/sec";
        }
        else
        {
            nextLevelPanel.LevelTxt.text = "Level: " + "-";
            nextLevelPanel.SpeedTxt.text = "Speed: " + "-";
            nextLevelPanel.DamageTxt.text = "Damage: " + "-";
            nextLevelPanel.LifeTxt.text = "Life: " + "-";
            nextLevelPanel.RangeTxt.text = "Range: " + "-";
            nextLevelPanel.AspdTxt.text = "ASPD: " + "-";
        }
        
    }

    /// <summary>
    /// Turns false once Unity destroys the component, letting the subscriber lists drop it.
    /// </summary>
    public bool exists()
    {
        return this != null;
    }
}
