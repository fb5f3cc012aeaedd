/*
 * Shows a summary of three kinds of ongoing work: units being created, unit improvements and
 * general improvements. For each kind it shows how many are in progress and the longest time left.
 * Update calls one method per kind every frame, and all three follow the same pattern. An empty
 * list shows "--" with a blank time. Otherwise the count is totalled, the largest remaining time
 * is found, rounded up with Mathf.Ceil and formatted by StringUtils.parseTime. The base
 * MenuController fills the localized labels and handles the Escape key.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GraveyardController : MenuController, UnitSuscriptor.IUnitCreationFinished, IMonoBehaviour
{
    [SerializeField]
    Text totalUnitsBeingCreatedTxt;
    [SerializeField]
    Text timeLeftUnitsTxt;

    [SerializeField]
    Text totalUnitImprovementInProgressTxt;
    [SerializeField]
    Text timeLeftUnitImprovementTxt;

    [SerializeField]
    Text totalGeneralImprovementInProgressTxt;
    [SerializeField]
    Text timeLeftGeneralImprovementTxt;

    //Textos recogidos del diccionario.
    [SerializeField]
    Text titleTxt;
    [SerializeField]
    Text breedTxt;
    [SerializeField]
    Text schoolTxt;
    [SerializeField]
    Text workshopTxt;


    UnitsInventory inv;


    protected override void Start()
    {
        // The base Start calls OnLanguageChanged, which fills the title and section labels, and
        // then registers this menu for language changes.
        base.Start();

        // The units inventory is cached once here and read on every Update.
        inv = UnitsInventory.getUnitsInventory();

        // Registers for unit-creation-finished notifications, which are delivered to the empty
        // OnUnitCreationFinished below.
        UnitSuscriptor.Instance.addObserver(this);
    }

    protected override void Update()
    {
        // The base Update handles the Escape key before the three summaries are refreshed.
        base.Update();

        UpdateBreedGrave();

        UpdateSchoolGrave();

        UpdateWorkshopGrave();
    }

    void UpdateBreedGrave()
    {
        // Starting from 0 keeps the shown time from going below zero. For left times of 12.3 and
        // 40.1 the maximum is 40.1, which Ceil turns into 41 seconds.
        float mayorLeftTime = 0;
        float unitLeftTime;
        int totalUnits = 0;
        if (inv.UnitsBeingCreated.Count < 1)
        {
            totalUnitsBeingCreatedTxt.text = "--";
            timeLeftUnitsTxt.text = string.Empty;
            return;
        }
        foreach (UnitCreation unitCreation in inv.UnitsBeingCreated)
        {
            // Sums units rather than batches, so two creations of 3 and 5 units show "08".
            totalUnits += unitCreation.Amount;
            unitLeftTime = unitCreation.calcLeftTime();
            if (mayorLeftTime < unitLeftTime)
            {
                mayorLeftTime = unitLeftTime;
            }
        }
        timeLeftUnitsTxt.text = StringUtils.parseTime(Mathf.Ceil(mayorLeftTime));
        // The "00" format pads to at least two digits: 7 becomes "07" and 123 stays "123".
        totalUnitsBeingCreatedTxt.text = totalUnits.ToString("00");
    }

    void UpdateSchoolGrave()
    {
        List<UnitImprovement> unitsImprovements = School.Instance.getUnitImprovementsInProgress();
        float mayorLeftTime = 0;
        float improvementLeftTime;
        int totalUnitsImprovements = 0;
        if (unitsImprovements.Count < 1)
        {
            totalUnitImprovementInProgressTxt.text = "--";
            timeLeftUnitImprovementTxt.text = string.Empty;
            return;
        }
        foreach (UnitImprovement unitImprovement in unitsImprovements)
        {
            // Each improvement counts as one, unlike the breed summary, which adds up unit
            // amounts.
            totalUnitsImprovements++;
            // updateProgress is called before TimeLeft is read, so the time shown is read after a
            // progress update on each frame.
            unitImprovement.updateProgress();
            improvementLeftTime = unitImprovement.TimeLeft;
            if (mayorLeftTime < improvementLeftTime)
            {
                mayorLeftTime = improvementLeftTime;
            }
        }
        timeLeftUnitImprovementTxt.text = StringUtils.parseTime(Mathf.Ceil(mayorLeftTime));
        totalUnitImprovementInProgressTxt.text = totalUnitsImprovements.ToString("00");
    }

    void UpdateWorkshopGrave()
    {
        // General improvements are also taken from School, in the same way as the unit
        // improvements above.
        List<GeneralImprovement> generalImprovements = School.Instance.getGeneralImprovementsInProgress();
        float mayorLeftTime = 0;
        float improvementLeftTime;
        int totalGeneralImprovements = 0;
        if (generalImprovements.Count < 1)
        {
            totalGeneralImprovementInProgressTxt.text = "--";
            timeLeftGeneralImprovementTxt.text = string.Empty;
            return;
        }
        foreach (GeneralImprovement generalImprovement in generalImprovements)
        {
            totalGeneralImprovements++;
            generalImprovement.updateProgress();
            improvementLeftTime = generalImprovement.TimeLeft;
            if (mayorLeftTime < improvementLeftTime)
            {
                mayorLeftTime = improvementLeftTime;
            }
        }
        timeLeftGeneralImprovementTxt.text = StringUtils.parseTime(Mathf.Ceil(mayorLeftTime));
        totalGeneralImprovementInProgressTxt.text = totalGeneralImprovements.ToString("00");
    }

    /**
     * \brief Ejecutados tras finalizarse la creación de unidades
     * mediante observer.
     *  
     * \param unit datos de la unidad finalizada.
     * 
     * \param amount la cantidad de unidades de ess tipo finalizadas.
     **/
    public void OnUnitCreationFinished(EntityData entityData, int amount)
    {

    }


    public override void OnLanguageChanged()
    {
        // The base handler runs first, and then this menu's own labels are looked up in the
        // current language.
        base.OnLanguageChanged();

        Lang lang = LanguageManager.Instance.GetLang();

        titleTxt.text = lang.getString("Graveyard_Title");
        breedTxt.text = lang.getString("Graveyard_Breed");
        schoolTxt.text = lang.getString("Graveyard_School");
        workshopTxt.text = lang.getString("Graveyard_Workshop");
    }
}
