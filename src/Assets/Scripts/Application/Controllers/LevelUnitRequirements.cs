/*
 * A hover panel that lists a level's improvement requirements. SetLevel creates one requirement
 * entry per UnitImprovement and marks each as passed or not from the game progress, then hides the
 * panel. The hover handlers show the panel only when the level had at least one requirement, and
 * hide it on exit.
 */
using UnityEngine;

public class LevelUnitRequirements : MonoBehaviour
{
    [SerializeField]
    UnitRequirementController unitRequirementPrefab;
    [SerializeField]
    Transform requirementsContainer;

    bool hasRequirements;

    public void SetLevel(LevelData level)
    {
        // The flag is kept so that OnEnterHover can skip showing an empty panel.
        hasRequirements = level.ImprovementRequirements.Count > 0;
        if (hasRequirements)
        {
            GameProgress gp = GameProgress.getGameProgress();
            level.ImprovementRequirements.ForEach(delegate (UnitImprovement unitImprovement) {
                UnitRequirementController urController = Instantiate(unitRequirementPrefab, requirementsContainer);
                urController.Level = unitImprovement.Level;
                urController.Entity = unitImprovement.EntityRelated;
                urController.SetPassed(gp.isUnitImprovementReached(unitImprovement));
            });
        }
        // The panel starts hidden whether or not it has any entries.
        gameObject.SetActive(false);
    }

    public void OnEnterHover()
    {
        gameObject.SetActive(hasRequirements);
    }

    public void OnExitHover()
    {
        gameObject.SetActive(false);
    }
}
