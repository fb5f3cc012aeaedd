/*
 * An Improvement for a game-wide upgrade, identified by GeneralImprovementType plus level, whose
 * progress, timing and in-progress state all live in its GeneralImprovementCost. It saves as
 * level^type^cost text. ParseAndLoad reverses that by finding the matching asset through School
 * and writing the cost fields into it, rather than creating a new object. Static helpers map four
 * of the types to localized name and description keys and list those four types.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GeneralImprovement : Improvement
{
    
    [SerializeField]
    private Sprite icon;

    [SerializeField]
    private GeneralImprovementType type;

    [SerializeField]
    private int value1;

    [SerializeField]
    private int value2;

    [SerializeField]
    private GeneralImprovementCost cost;
    
    public Sprite Icon
    {
        get { return icon; }
    }

    public GeneralImprovementType Type
    {
        get
        {
            return type;
        }

        set
        {
            type = value;
        }
    }

    public int Value1
    {
        get
        {
            return value1;
        }

        set
        {
            value1 = value;
        }
    }

    public int Value2
    {
        get
        {
            return value2;
        }

        set
        {
            value2 = value;
        }
    }

    public GeneralImprovementCost Cost
    {
        get
        {
            return cost;
        }

        set
        {
            cost = value;
        }
    }

    /// <summary>
    /// Progress and TimeLeft delegate to cost, so cost must be assigned before either is used.
    /// </summary>
    public override float Progress
    {
        get { return cost.Progress; }
        set { cost.Progress = value; }
    }

    public override float TimeLeft
    {
        get
        {
            return cost.calcRemainingTime();
        }
    }

    public override string ToString()
    {
        // For example, level 2 of SlotAmountDeploy gives 2^SlotAmountDeploy^ followed by the cost
        // text, which uses ';' and so does not clash with '^'.
        string generalImprovementInfo = Level + "^" + type;
        generalImprovementInfo = generalImprovementInfo + "^" + cost.ToString();

        return generalImprovementInfo;
    }

    public static void ParseAndLoad(string data)
    {
        string[] generalImprovementInfo = data.Split('^');
        // Records with fewer than three parts are ignored silently. A level or type that does not
        // parse throws, and the third part fills the existing asset's cost.
        if (generalImprovementInfo.Length > 2)
        {
            int level = int.Parse(generalImprovementInfo[0]);
            GeneralImprovementType type = (GeneralImprovementType)Enum.Parse(typeof(GeneralImprovementType), generalImprovementInfo[1]);

            GeneralImprovement generalImprovement = School.Instance.getGeneralImprovementByTypeAndLevel(type, level);

            GeneralImprovementCost.ParseAndLoad(generalImprovement, generalImprovementInfo[2]);
        }
    }

    public override bool isDone()
    {
        return cost.Progress >= 1;
    }

    public override bool isInProgress()
    {
        return cost.InProgress;
    }

    public override void updateProgress()
    {
        cost.updateProgress();
    }

    /// <summary>
    /// Does nothing, so general improvements are reset through Progress, as GameProgress.Reset
    /// does.
    /// </summary>
    public override void reset()
    {

    }

    /// <summary>
    /// Types outside these four, such as UnitLimitLevel, get an empty string.
    /// </summary>
    public static string getDisplayName(GeneralImprovement generalImprovement, Lang lang)
    {
        switch (generalImprovement.type)
        {
            case GeneralImprovementType.Autoloot:
                return lang.getString("Autoloot");
            case GeneralImprovementType.SlotAmountBreeding:
                return lang.getString("Slot_Breed");
            case GeneralImprovementType.SlotAmountDeploy:
                return lang.getString("Battle_Slot");
            case GeneralImprovementType.ResourcesDropLevel:
                return lang.getString("Lucky_Star");
            default:
                return string.Empty;
        }
    }

    public static string getDescriptionText(GeneralImprovement generalImprovement, Lang lang)
    {
        switch (generalImprovement.type)
        {
            case GeneralImprovementType.Autoloot:
                return lang.getString("Autoloot_description");
            case GeneralImprovementType.SlotAmountBreeding:
                // The @1 placeholder in the translated text is replaced by Value1, so a Value1 of
                // 3 turns "@1 slots" into "3 slots".
                return lang.getString("Slot_Breed_description").Replace("@1", generalImprovement.Value1.ToString());
            case GeneralImprovementType.SlotAmountDeploy:
                return lang.getString("Battle_Slot_description").Replace("@1", generalImprovement.Value1.ToString());
            case GeneralImprovementType.ResourcesDropLevel:
                return lang.getString("Lucky_Star_description");
            default:
                return string.Empty;
        }
    }

    public static List<GeneralImprovementType> GetAllGeneralImprovementTypes()
    {
        List<GeneralImprovementType> improvements = new List<GeneralImprovementType>(4);
        improvements.Add(GeneralImprovementType.Autoloot);
        improvements.Add(GeneralImprovementType.SlotAmountBreeding);
        improvements.Add(GeneralImprovementType.SlotAmountDeploy);
        improvements.Add(GeneralImprovementType.ResourcesDropLevel);

        return improvements;
    }
}
