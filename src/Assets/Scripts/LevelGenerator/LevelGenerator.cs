/*
 * Fills a working copy of a level layout with enemies so that weight rules on lines, columns and
 * entity groups hold. The constructor clones the layout's lines, keeps the rule lists, builds maps
 * between rules and the cells they cover, and draws a random target weight for each entity rule.
 * GenerateLevel checks that the fixed contents stay within the line and column maximums, then runs
 * a depth-first backtracking search over the cells named by the entity rules, in shuffled order,
 * writing each choice into the copy. MinimumConflicts is a second search: it starts from random
 * enemies and repeatedly reassigns the cell blamed by the most broken rules. Both searches share
 * newLevelLayout and rulesRelatedToCell, and the backtracking methods also share
 * cellsToEditOriginal and cellsAssigned, which Backtracking must set before RecursiveBacktracking
 * reads them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class LevelGenerator
{
    List<ColRule> colRules;
    List<LineRule> lineRules;
    List<EntityRule> entityRules;
    /// <summary>
    /// Built from clones of the layout's lines; every rule check and every assignment reads and
    /// writes this list.
    /// </summary>
    List<LevelLayout.LineData> newLevelLayout;

    /// <summary>
    /// Distinct cells listed in the entity rules' cellsUsed, set by Backtracking and passed to
    /// IsCompletelyAssigned as the cells the search still has to fill.
    /// </summary>
    List<Cell> cellsToEditOriginal;
    /// <summary>
    /// Cells assigned so far, in the same order as the assignation list, so UnassignCell can drop
    /// the last entry of both at one index.
    /// </summary>
    List<Cell> cellsAssigned;

    public LevelGenerator(LevelData level) : this(level.LevelLayout, level.ColRules, level.LineRules, level.EntityRules) { }
    public LevelGenerator(LevelLayout levelLayout, List<ColRule> colRules, List<LineRule> lineRules, List<EntityRule> entityRules)
    {
        // Only the lines are cloned; the rule lists are kept by reference.
        newLevelLayout = CopyLayout(levelLayout.Lines);
        this.colRules = colRules;
        this.lineRules = lineRules;
        this.entityRules = entityRules;
        // Must run after newLevelLayout is set, because the maps are keyed by this copy's CellData
        // objects.
        InitializeDictionaryRules();
        // The int overload of Random.Range excludes its upper bound, hence the +1: minWeight 3 and
        // maxWeight 5 give a target of 3, 4 or 5, which GetPossibleValuesForCell compares against.
        EntityRules.ForEach(entityRule => entityRule.TempTargetWeight = UnityEngine.Random.Range(entityRule.minWeight, entityRule.maxWeight + 1));
    }

    #region DictionaryRules
    public List<ColRule> ColRules { get { return colRules; } }
    public List<LineRule> LineRules { get { return lineRules; } }
    public List<EntityRule> EntityRules { get { return entityRules; } }

    /// <summary>
    /// Built once by InitializeDictionaryRules: each rule maps to the cells it covers, and each
    /// cell to every rule covering it, so per-cell checks only evaluate related rules.
    /// </summary>
    Dictionary<ColRule, List<LevelLayout.CellData>> cellsRelatedToColRules;
    Dictionary<LineRule, List<LevelLayout.CellData>> cellsRelatedToLineRules;
    Dictionary<EntityRule, List<LevelLayout.CellData>> cellsRelatedToEntityRules;
    Dictionary<LevelLayout.CellData, List<IRule>> rulesRelatedToCell;

    public void InitializeDictionaryRules()
    {
        List<LevelLayout.CellData> cellsAffected;

        rulesRelatedToCell = new Dictionary<LevelLayout.CellData, List<IRule>>();
        // Every cell of the copy starts with an empty list, so the indexers below find every cell
        // the rules return from newLevelLayout; Add throws if two cells compare equal.
        newLevelLayout.ForEach(line => line.Cells.ForEach(cell => rulesRelatedToCell.Add(cell, new List<IRule>())));

        cellsRelatedToColRules = new Dictionary<ColRule, List<LevelLayout.CellData>>(ColRules.Count);
        ColRules.ForEach(colRule =>
        {
            cellsAffected = colRule.GetCellsAffectedAsCellData(newLevelLayout);
            cellsRelatedToColRules.Add(colRule, cellsAffected);
            // A cell covered by several rules collects each of them, in column, line, then entity
            // order.
            cellsAffected.ForEach(cellAffected => rulesRelatedToCell[cellAffected].Add(colRule));
        });

        cellsRelatedToLineRules = new Dictionary<LineRule, List<LevelLayout.CellData>>(LineRules.Count);
        LineRules.ForEach(lineRule =>
        {
            cellsAffected = lineRule.GetCellsAffectedAsCellData(newLevelLayout);
            cellsRelatedToLineRules.Add(lineRule, cellsAffected);
            cellsAffected.ForEach(cellAffected => rulesRelatedToCell[cellAffected].Add(lineRule));
        });

        cellsRelatedToEntityRules = new Dictionary<EntityRule, List<LevelLayout.CellData>>(EntityRules.Count);
        EntityRules.ForEach(entityRule =>
        {
            cellsAffected = entityRule.GetCellsAffectedAsCellData(newLevelLayout);
            cellsRelatedToEntityRules.Add(entityRule, cellsAffected);
            cellsAffected.ForEach(cellAffected => rulesRelatedToCell[cellAffected].Add(entityRule));
        });
    }
    #endregion

    #region LevelGeneration
    /// <summary>
    /// Returns null when the fixed contents already exceed a line or column maximum or when the
    /// search finds no assignment; otherwise returns the filled copy.
    /// </summary>
    public List<LevelLayout.LineData> GenerateLevel()
    {
        // checkMinimum is false because empty cells can still raise a line or column up to its
        // minimum; only the maximums can already be broken.
        if (!CheckLineAndColsConstraints(false))
        {
            Debug.LogWarning("Fixed Units already break the column and line constraints");
            return null;
        }

        if (!CheckPossibleEntitiesAssignation())
        {
            Debug.LogWarning("Fixed Units already break an entity constraint");
            return null;
        }

        List<LevelLayout.LineData> assignation = Backtracking();

        if (assignation == null)
            Debug.LogWarning("No solution found. Check the constraints");

        return assignation;
    }
    #endregion

    #region BackTrackingSearch
    /// <summary>
    /// Gathers each distinct cell named by the entity rules, then searches them in shuffled order,
    /// so repeated runs can give different levels.
    /// </summary>
    public List<LevelLayout.LineData> Backtracking()
    {
        Cell cellToEdit;

        cellsToEditOriginal = new List<Cell>();
        // cellsAssigned starts empty for every search.
        cellsAssigned = new List<Cell>(cellsToEditOriginal.Count);
        EntityRules.ForEach(entityRule => entityRule.cellsUsed.ForEach(cellUsed =>
        {
            cellToEdit = (Cell)cellUsed.Clone();
            if (!cellsToEditOriginal.Contains(cellToEdit))
                cellsToEditOriginal.Add(cellToEdit);
        }));

        // The search pops from and pushes back onto this copy, so cellsToEditOriginal keeps the
        // full set for IsCompletelyAssigned.
        List<Cell> cellsToEditCopy = new List<Cell>(cellsToEditOriginal.Count);
        cellsToEditOriginal.ForEach(cell => cellsToEditCopy.Add((Cell)cell.Clone()));
        ArrayUtils.Shuffle(cellsToEditCopy);

        // newLevelLayout becomes null when no assignment exists.
        newLevelLayout = BacktrackingSearch(cellsToEditCopy);

        return newLevelLayout;
    }

    /// <summary>
    /// One decision of the search: a cell and the entity placed in it, where null means the cell
    /// stays empty.
    /// </summary>
    public struct CellAssignation
    {
        public Cell cell;
        public Entity enemy;

        public CellAssignation(Cell cell, Entity enemy)
        {
            this.cell = cell;
            this.enemy = enemy;
        }
    }

    /// <summary>
    /// On success, writes each chosen entity into its cell of the working layout and logs the
    /// assignment list and the layout.
    /// </summary>
    public List<LevelLayout.LineData> BacktrackingSearch(List<Cell> cellsToEdit)
    {
        List<CellAssignation> finalAssignation = RecursiveBacktracking(new List<CellAssignation>(), cellsToEdit);

        if (finalAssignation == null)
            return null;

        finalAssignation.ForEach(cellAssignation => cellAssignation.cell.GetCellDataFromCell(newLevelLayout).Enemy = cellAssignation.enemy);
        PrintSolution(finalAssignation, newLevelLayout);
        return newLevelLayout;
    }
    /// <summary>
    /// Takes the last remaining cell, tries each candidate that passes the rules covering that
    /// cell, recurses, and undoes the choice if the deeper calls did not use up every cell. Success
    /// is detected by cellsToEdit being empty, because a failing call pushes its cell back before
    /// returning null. Example: with cells [A, B], B is popped and assigned; if A then has no valid
    /// value, A is pushed back, the list is [A] again, B is unassigned and its next candidate is
    /// tried.
    /// </summary>
    public List<CellAssignation> RecursiveBacktracking(List<CellAssignation> assignation, List<Cell> cellsToEdit)
    {
        if (cellsToEdit.Count == 0)
            return assignation;

        Cell unassignedCell = PopUnassignedCell(cellsToEdit);
        // Computed after the earlier cells are set, since candidates depend on the current layout;
        // null, for an empty cell, is always the last candidate.
        List<EntityRule.EntityRuleConstraint> possibleValues = GetPossibleValuesForCell(unassignedCell);

        for (int i = 0; i < possibleValues.Count; i++)
        {
            // TryConstraintsForValue adds the cell to cellsAssigned only for the test and removes
            // it before returning.
            if (TryConstraintsForValue(unassignedCell, possibleValues[i], cellsToEditOriginal, cellsAssigned))
            {
                AssignValue(assignation, unassignedCell, possibleValues[i]);
                var result = RecursiveBacktracking(assignation, cellsToEdit);

                if (cellsToEdit.Count == 0)
                    return assignation;

                UnassignCell(assignation, unassignedCell);
            }
        }

        cellsToEdit.Add(unassignedCell);
        return null;
    }

    /// <summary>
    /// Removes from the end, so the list works as a stack and RecursiveBacktracking's Add puts a
    /// cell back in the slot it came from; returns null on an empty list.
    /// </summary>
    public Cell PopUnassignedCell(List<Cell> cellsToEdit)
    {
        if(cellsToEdit.Count > 0)
        {
            Cell cell = cellsToEdit[cellsToEdit.Count - 1];
            cellsToEdit.RemoveAt(cellsToEdit.Count - 1);
            return cell;
        }

        return null;
    }
    /// <summary>
    /// A null constraint records an empty cell: the ?. operators set both Enemy and AttackPatern to
    /// null.
    /// </summary>
    public void AssignValue(List<CellAssignation> assignation, Cell cell, EntityRule.EntityRuleConstraint entityRuleConstraint)
    {
        assignation.Add(new CellAssignation(cell, entityRuleConstraint?.entity));
        cellsAssigned.Add(cell);

        LevelLayout.CellData cellData = cell.GetCellDataFromCell(newLevelLayout);
        cellData.Enemy = entityRuleConstraint?.entity;
        cellData.AttackPatern = entityRuleConstraint?.attackPatern;
    }
    /// <summary>
    /// Undoes the most recent AssignValue; both lists gained one entry there, so the last index is
    /// the same in each.
    /// </summary>
    public void UnassignCell(List<CellAssignation> assignation, Cell cell)
    {
        int index = assignation.Count - 1;
        assignation.RemoveAt(index);
        cellsAssigned.RemoveAt(index);
        cell.GetCellDataFromCell(newLevelLayout).Enemy = null;
    }
    #endregion

    #region MinConflictsSearch
    /// <summary>
    /// Random start, then before each of up to maxSteps steps the layout is checked and returned if
    /// every rule holds; otherwise the cell blamed by the most broken rules gets
    /// GetCurrentBestValueForCell's choice. The state after the last step is returned without a
    /// final check and can still break rules.
    /// </summary>
    public List<LevelLayout.LineData> MinimumConflicts(int maxSteps = 20)
    {
        LevelLayout.CellData cellToEdit;        
        List<LevelLayout.CellData> cellsToEdit = new List<LevelLayout.CellData>();
        EntityRules.ForEach(entityRule => entityRule.cellsUsed.ForEach(cellUsed =>
        {
            cellToEdit = cellUsed.GetCellDataFromCell(newLevelLayout);
            if (!cellsToEdit.Contains(cellToEdit))
                cellsToEdit.Add(cellToEdit);
        }));

        Initialization();

        for (int i = 0; i < maxSteps; i++)
        {
            if (CheckAllConstraints())
                return newLevelLayout;

            LevelLayout.CellData cell = GetCellThatBreaksMoreConstraints();
            cell.Enemy = GetCurrentBestValueForCell(cell);
        }

        Debug.Log("Max steps reached");

        return newLevelLayout;
    }
    /// <summary>
    /// Each non-HIDDEN cell of an entity rule gets a random entity from that rule's list, or none
    /// when the draw is -1: with 3 possible entities, Range(-1, 3) gives -1 to 2, so an empty cell
    /// has a 1 in 4 chance. A cell in several rules is drawn again for each rule, and the last draw
    /// stays.
    /// </summary>
    public void Initialization()
    {
        LevelLayout.CellData cellToEdit;
        int random;

        EntityRules.ForEach(entityRule => entityRule.cellsUsed.ForEach(cellUsed =>
        {
            cellToEdit = cellUsed.GetCellDataFromCell(newLevelLayout);
            if (cellToEdit.FloorType != TileType.HIDDEN)
            {
                random = UnityEngine.Random.Range(-1, entityRule.possibleEntities.Count);
                cellToEdit.Enemy = random < 0 ? null : entityRule.possibleEntities[random].entity;
            }
        }));
    }
    #endregion

    #region Constraints
    public bool CheckPossibleEntitiesAssignation()
    {
        return true;
    }

    /// <summary>
    /// Lines and columns are checked against both minimum and maximum, then every entity rule;
    /// &amp;&amp; stops at the first group that fails.
    /// </summary>
    public bool CheckAllConstraints()
    {
        return CheckLineConstraints() && CheckColConstraints() && CheckEntityConstraints();
    }
    /// <summary>
    /// With checkMinimum false, lines and columns are tested only against their maximum weights.
    /// </summary>
    public bool CheckLineAndColsConstraints(bool checkMinimum = true)
    {
        return CheckLineConstraints(checkMinimum) && CheckColConstraints(checkMinimum);
    }
    public bool CheckLineConstraints(bool checkMinimum = true)
    {
        // Find returns null when no rule matches, so null means no line rule fails.
        return LineRules.Find(lineRule => !lineRule.IsSatisfied(newLevelLayout, checkMinimum)) == null;
    }
    public bool CheckColConstraints(bool checkMinimum = true)
    {
        return ColRules.Find(colRule => !colRule.IsSatisfied(newLevelLayout, checkMinimum)) == null;
    }
    public bool CheckEntityConstraints()
    {
        return EntityRules.Find(entityRule => !entityRule.IsSatisfied(newLevelLayout)) == null;
    }
    #endregion

    #region GetCellVariable
    public LevelLayout.CellData GetCellThatBreaksMoreConstraints()
    {
        return GetCellThatBreaksMoreConstraints(GetCellsAndTheConstraintsTheyBreak());
    }
    /// <summary>
    /// Because of &gt;=, any entry beats the starting count of 0 and ties go to the entry met last
    /// in enumeration order; returns null when the map is empty.
    /// </summary>
    public LevelLayout.CellData GetCellThatBreaksMoreConstraints(Dictionary<LevelLayout.CellData, List<IRule>> cellRefs)
    {
        LevelLayout.CellData cell = null;
        int maxConstraintsBroken = 0;

        foreach (KeyValuePair<LevelLayout.CellData, List<IRule>> pair in cellRefs)
        {
            if (pair.Value.Count >= maxConstraintsBroken)
            {
                maxConstraintsBroken = pair.Value.Count;
                cell = pair.Key;
            }
        }

        return cell;
    }
    /// <summary>
    /// A cell is counted only for broken rules that name it as a culprit, so the length of its list
    /// is how many broken rules blame it; for example, a cell blamed by one line rule and one
    /// column rule has 2.
    /// </summary>
    public Dictionary<LevelLayout.CellData, List<IRule>> GetCellsAndTheConstraintsTheyBreak()
    {
        List<ColRule> badColRules = ColRules.FindAll(col => !col.IsSatisfied(newLevelLayout));
        List<LineRule> badLineRules = LineRules.FindAll(line => !line.IsSatisfied(newLevelLayout));
        List<EntityRule> badEntityRules = EntityRules.FindAll(entity => !entity.IsSatisfied(newLevelLayout));

        Dictionary<LevelLayout.CellData, List<IRule>> cellRefs = new Dictionary<LevelLayout.CellData, List<IRule>>();
        badColRules.ForEach(colRule => colRule.GetCellsThatBreakConstraint(newLevelLayout).ForEach(cell => AddRuleToCellDictionary(cellRefs, cell, colRule)));
        badLineRules.ForEach(lineRule => lineRule.GetCellsThatBreakConstraint(newLevelLayout).ForEach(cell => AddRuleToCellDictionary(cellRefs, cell, lineRule)));
        badEntityRules.ForEach(entityRule => entityRule.GetCellsThatBreakConstraint(newLevelLayout).ForEach(cell => AddRuleToCellDictionary(cellRefs, cell, entityRule)));

        return cellRefs;
    }
    /// <summary>
    /// Uses the prebuilt index, so only the rules covering the cell are evaluated.
    /// </summary>
    public List<IRule> GetConstraintsACellBreaks(LevelLayout.CellData cell)
    {
        return rulesRelatedToCell[cell].FindAll(rule => !rule.IsSatisfied(newLevelLayout));
    }
    private void AddRuleToCellDictionary(Dictionary<LevelLayout.CellData, List<IRule>> cellRefs, LevelLayout.CellData cell, IRule rule)
    {
        List<IRule> rules;
        if (!cellRefs.ContainsKey(cell))
        {
            rules = new List<IRule>();
            rules.Add(rule);
            cellRefs.Add(cell, rules);
        }
        else
        {
            rules = cellRefs[cell];
            rules.Add(rule);
        }
    }
    #endregion

    /// <summary>
    /// Each line is cloned and cast back from the object that Clone returns.
    /// </summary>
    List<LevelLayout.LineData> CopyLayout(List<LevelLayout.LineData> levelLayout)
    {
        List<LevelLayout.LineData> newLevelLayout = new List<LevelLayout.LineData>(levelLayout.Count);
        levelLayout.ForEach(line => newLevelLayout.Add((LevelLayout.LineData)line.Clone()));
        return newLevelLayout;
    }

    /// <summary>
    /// Sums, over the rules covering the cell, how far each is above its maximum minus how far
    /// below its minimum. If positive and the cell is occupied, it picks the heaviest entity
    /// lighter than the current one, or null if there is none: with the current weight 5 and
    /// candidates 2, 4 and 6, it picks 4. If negative, it picks the lightest entity heavier than
    /// the current one and keeps the current one if none is found. Otherwise, including a positive
    /// sum on an empty cell, the last covering entity rule's GetBestPossibleEntityForCell decides.
    /// </summary>
    Entity GetCurrentBestValueForCell(LevelLayout.CellData cell)
    {
        Entity bestEntity = null;
        Entity currentEntity = cell.Enemy;
        int overweight = 0;

        int currentWeight = cell.Enemy != null ? cell.Enemy.Weight : 0;

        rulesRelatedToCell[cell].ForEach(rule =>
        {
            overweight += rule.GetOverweight(newLevelLayout);
            overweight -= rule.GetUnderweight(newLevelLayout);
        });

        if (overweight > 0 && cell.Enemy != null)
        {
            int closerLesserWeight = 0;
            Entity closerWeightEntity = null;
            
            rulesRelatedToCell[cell].ForEach(rule =>
            {
                if (rule is EntityRule)
                {
                    EntityRule entityRule = (EntityRule)rule;

                    entityRule.possibleEntities.ForEach(possibleEntity =>
                    {
                        // The strict > 0 test means an entity of weight 0 is never picked here.
                        if (possibleEntity.entity.Weight > closerLesserWeight && possibleEntity.entity.Weight < currentWeight)
                        {
                            closerWeightEntity = possibleEntity.entity;
                            closerLesserWeight = possibleEntity.entity.Weight;
                        }
                    });
                }
            });

            bestEntity = closerWeightEntity;
        }
        else if (overweight < 0)
        {
            int closerBiggerWeight = Int32.MaxValue;
            Entity closerWeightEntity = currentEntity;

            rulesRelatedToCell[cell].ForEach(rule =>
            {
                if (rule is EntityRule)
                {
                    EntityRule entityRule = (EntityRule)rule;

                    entityRule.possibleEntities.ForEach(possibleEntity =>
                    {
                        if (possibleEntity.entity.Weight < closerBiggerWeight && possibleEntity.entity.Weight > currentWeight)
                        {
                            closerWeightEntity = possibleEntity.entity;
                            closerBiggerWeight = possibleEntity.entity.Weight;
                        }
                    });
                }
            });

            bestEntity = closerWeightEntity;
        }
        else
        {
            rulesRelatedToCell[cell].ForEach(rule => 
            {
                if (rule is EntityRule)
                {
                    EntityRule entityRule = (EntityRule)rule;
                    bestEntity = entityRule.GetBestPossibleEntityForCell(newLevelLayout, cell);
                }
            });
        }

        // Puts back the enemy read at the start, so the method leaves the cell as it found it;
        // MinimumConflicts assigns the returned value.
        cell.Enemy = currentEntity;

        return bestEntity;
    }

    public static void PrintSolution(List<CellAssignation> finalAssignation, List<LevelLayout.LineData> levelLayout)
    {
        Debug.Log(GetAssignationText(finalAssignation));
        Debug.Log(GetSolutionText(levelLayout));
    }
    /// <summary>
    /// Numbers the entries from 1 in assignment order as index_cell-name, with Empty for a null
    /// entity.
    /// </summary>
    public static string GetAssignationText(List<CellAssignation> finalAssignation)
    {
        StringBuilder sb = new StringBuilder();
        int index = 1;
        finalAssignation.ForEach(cellAssignation =>
        {
            sb.Append(index.ToString()).Append("_").Append(cellAssignation.cell).Append("-").Append(cellAssignation.enemy != null ? cellAssignation.enemy.DisplayName : "Empty").Append("; ");
            index++;
        });

        return sb.ToString();
    }
    /// <summary>
    /// Lists each line's cell numbers and enemy names (blank when empty), then the total weight;
    /// when a level is given, also appends what its calcWeightForProceduralGeneratedLevel returns
    /// for that total.
    /// </summary>
    public static string GetSolutionText(List<LevelLayout.LineData> levelLayout, LevelData level = null)
    {
        StringBuilder sb = new StringBuilder();

        int totalWeight = 0;

        levelLayout.ForEach(line =>
        {
            sb.AppendFormat("Line {0} contains:", line.Number).AppendLine();
            line.Cells.ForEach(cell =>
            {
                sb.AppendFormat("({0}-{1})", cell.Number, cell.Enemy != null ? cell.Enemy.DisplayName : string.Empty);
                totalWeight += cell.Enemy != null ? cell.Enemy.Weight : 0;
            });
            sb.AppendLine();
        });

        sb.AppendLine();
        sb.Append("Total weight: ").Append(totalWeight);
        if (level != null)
            sb.Append(". Zombie weight: ").Append(level.calcWeightForProceduralGeneratedLevel(totalWeight));

        return sb.ToString();
    }

    /// <summary>
    /// The same total as GetSolutionText, without the text; empty cells count 0.
    /// </summary>
    public static int CalcTotalWeight(List<LevelLayout.LineData> levelLayout)
    {
        int totalWeight = 0;
        levelLayout.ForEach(line =>
        {
            line.Cells.ForEach(cell =>
            {
                totalWeight += cell.Enemy != null ? cell.Enemy.Weight : 0;
            });
        });

        return totalWeight;
    } 

    /// <summary>
    /// While any rule is still unmet, every entity from every entity rule covering the cell is
    /// offered once, in shuffled order, then null. Once all rules hold, only rules still below
    /// their TempTargetWeight contribute, unshuffled, with null last, so the search keeps adding
    /// weight toward the target before leaving cells empty; if no rule is below its target, null is
    /// the only candidate.
    /// </summary>
    private List<EntityRule.EntityRuleConstraint> GetPossibleValuesForCell(Cell cell)
    {
        bool minimumReached = CheckAllConstraints();
        List<EntityRule.EntityRuleConstraint> possibleValues = new List<EntityRule.EntityRuleConstraint>();
        LevelLayout.CellData cellData = cell.GetCellDataFromCell(newLevelLayout);
        rulesRelatedToCell[cellData].ForEach(rule =>
        {
            if (rule is EntityRule)
            {
                EntityRule entityRule = (EntityRule) rule;
                if (!minimumReached || entityRule.GetWeight(newLevelLayout) < entityRule.TempTargetWeight) {
                    entityRule.possibleEntities.ForEach(possibleEntity => {                        
                        if (!possibleValues.Contains(possibleEntity))
                            possibleValues.Add(possibleEntity);
                    });
                }
            }
        });

        if (minimumReached)
            possibleValues.Add(null);
        else
        {
            ArrayUtils.Shuffle(possibleValues);
            possibleValues.Add(null);
        }

        return possibleValues;
    }
    private bool TryConstraintsForValue(Cell cell, EntityRule.EntityRuleConstraint value)
    {
        LevelLayout.CellData cellData = cell.GetCellDataFromCell(newLevelLayout);
        Entity originalEnemy = cellData.Enemy;
        cellData.Enemy = value.entity;
        bool isSatisfied = CheckAllConstraints();
        cellData.Enemy = originalEnemy;
        return isSatisfied;
    }
    /// <summary>
    /// Places the value for the test and checks only the rules covering the cell. A rule whose
    /// cells in cellsToEdit are all assigned must be fully satisfied; a rule that still has pending
    /// cells is held only to its maximum, since later cells can still add weight. The enemy and
    /// cellsAssigned are restored on every return path.
    /// </summary>
    private bool TryConstraintsForValue(Cell cell, EntityRule.EntityRuleConstraint value, List<Cell> cellsToEdit, List<Cell> cellsAssigned)
    {
        LevelLayout.CellData cellData = cell.GetCellDataFromCell(newLevelLayout);
        Entity originalEnemy = cellData.Enemy;
        cellData.Enemy = value?.entity;
        IRule rule;

        List<IRule> rulesRelated = rulesRelatedToCell[cell.GetCellDataFromCell(newLevelLayout)];

        int rulesRelatedCount = rulesRelated.Count;

        // The cell counts as assigned during the test, so IsCompletelyAssigned treats it as
        // filled.
        if (!cellsAssigned.Contains(cell))
            cellsAssigned.Add(cell);

        for (int i = 0; i < rulesRelatedCount; i++)
        {
            rule = rulesRelated[i];
            if (rule.IsCompletelyAssigned(newLevelLayout, cellsToEdit, cellsAssigned))
            {
                if (!rule.IsSatisfied(newLevelLayout))
                {
                    cellData.Enemy = originalEnemy;
                    cellsAssigned.Remove(cell);
                    return false;
                }
            }
            else
            {
                if (!rule.IsSatisfied(newLevelLayout, false))
                {
                    cellData.Enemy = originalEnemy;
                    cellsAssigned.Remove(cell);
                    return false;
                }
            }
        }

        cellData.Enemy = originalEnemy;
        cellsAssigned.Remove(cell);
        return true;
    }
}
