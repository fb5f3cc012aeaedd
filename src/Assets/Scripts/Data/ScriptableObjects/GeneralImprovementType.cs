/// <summary>
/// Kinds of general upgrade. None is the zero value that unset fields default to.
/// </summary>
public enum GeneralImprovementType
{
    None,
    Autoloot,
    BreedingLimitLevel,
    ResourcesDropLevel,
    SlotAmountBreeding,
    SlotAmountDeploy,
    UnitInGameLimitLevel,
    UnitLimitLevel
}
