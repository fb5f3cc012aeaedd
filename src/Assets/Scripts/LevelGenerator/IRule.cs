using System.Collections.Generic;

/// <summary>
/// checkMinimum false tests upper bounds only, as EntityRule does.
/// </summary>
public interface IRule
{
    bool IsSatisfied(List<LevelLayout.LineData> lines);

    bool IsSatisfied(List<LevelLayout.LineData> lines, bool checkMinimum);

    int GetOverweight(List<LevelLayout.LineData> lines);

    int GetUnderweight(List<LevelLayout.LineData> lines);

    bool IsCompletelyAssigned(List<LevelLayout.LineData> lines, List<Cell> cellsToEdit, List<Cell> cellsAssigned);
}
