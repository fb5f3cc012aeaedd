/*
 * Caches every GeneralImprovement and UnitImprovement asset from Resources in one lazily created
 * instance and answers queries over them. Queries go by type or entity, and by level and state.
 * Most lookups scan the full list to pick the highest done or in-progress level, the lowest or
 * highest level, or the next level above the current one. Convenience getters read Value1 or
 * Value2 from the current done general improvement of a type. ToString and ParseAndLoad share a
 * text format with '¡' between the general and unit sections and '¿' between items.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class School
{
    private static School instance;

    private List<GeneralImprovement> generalImprovements;
    private List<UnitImprovement> unitImprovements; 

    public static School Instance {
        get
        {
            if (instance == null)
            {
                instance = new School();
            }
            return instance;
        }
    }

    private School()
    {
        // All assets under the two Resources folders are loaded here, once, on first access to
        // Instance.
        var gvs = Resources.LoadAll<GeneralImprovement>("GeneralImprovement/");
        
        var uvs = Resources.LoadAll<UnitImprovement>("UnitImprovement/");

        generalImprovements = new List<GeneralImprovement>(gvs);
        unitImprovements = new List<UnitImprovement>(uvs);
    }

    public List<GeneralImprovement> getAllGeneralImprovements()
    {
        // Returns the cached list itself, so a caller that changes it changes what every later
        // query sees.
        return generalImprovements;
    }

    public List<UnitImprovement> getAllUnitsImprovements()
    {
        return unitImprovements;
    }


    //General Improvements
    public GeneralImprovement getGeneralImprovementByTypeAndLevel(GeneralImprovementType type, int level)
    {
        // Find returns the first match in list order, or null.
        return getAllGeneralImprovements().Find(obj => obj.Type == type && obj.Level == level);
    }
    public List<GeneralImprovement> getGeneralImprovementByType(GeneralImprovementType type)
    {
        return getAllGeneralImprovements().FindAll(obj => obj.Type == type);
    }
    //End general improvements

    //Units Improvements
    public List<UnitImprovement> getUnitImprovementByEntity(EntityData entity)
    {
        var entityImprovements = getAllUnitsImprovements().FindAll(obj => obj.EntityRelated == entity);
        // Sorts ascending by Level.
        entityImprovements.Sort((x, y) => x.Level - y.Level);
        return entityImprovements;
    }
    /// <summary>
    /// Devuelve el nivel solicitado desde cualquier estado
    /// </summary>
    /// <param name="entity"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public UnitImprovement getUnitImprovementByEntityAndLevel(EntityData entity, int level)
    {
        return getAllUnitsImprovements().Find(obj => obj.EntityRelated == entity && obj.Level == level);
    }
    public UnitImprovement getUnitImprovementByEntityAndLevel(string entityName, int level)
    {
        // Matches on the entity asset's name instead of the asset reference.
        return getAllUnitsImprovements().Find(obj => obj.EntityRelated.name == entityName && obj.Level == level);
    }
    /// <summary>
    /// Devuelve el mayor nivel de entrenamiento ya terminado
    /// </summary>
    /// <returns></returns>
    public UnitImprovement getCurrentUnitImprovementByEntity(EntityData entity) {
        List<UnitImprovement> improvements = getAllUnitsImprovements();
        // Starting at 0 means a level-0 improvement is never returned: done levels 0 and 1 give
        // level 1, and only level 0 done gives null.
        int maximunLevel = 0;
        UnitImprovement maximunIm = null;
        foreach (UnitImprovement im in improvements)
        {
            if (im.EntityRelated == entity && im.isDone() && im.Level > maximunLevel)
            {
                maximunLevel = im.Level;
                maximunIm = im;
            }
        }

        return maximunIm;
    }
    /// <summary>
    /// Devuelve el nivel de entrenamiento superior al actual, si es nulo es que se llego al máximo o que no hay nivel terminado.
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    public UnitImprovement getNextUnitImprovementByEntity(EntityData entity)
    {
        UnitImprovement current = this.getCurrentUnitImprovementByEntity(entity);
        if (current == null)
        {
            return null;
        }
        List<UnitImprovement> improvements = getAllUnitsImprovements();
        var nextLevel = current.Level;
        foreach (UnitImprovement im in improvements)
        {
            // Returns the first entry in list order above the current level, not necessarily the
            // lowest; with current 1 and entries ordered 3 then 2, level 3 is returned.
            if (im.EntityRelated == entity && im.Level >= nextLevel + 1)
            {
                return im;
            }
        }
        
        return null;
    }
    /// <summary>
    /// Devuelve el mayor nivel en progreso 
    /// </summary>
    /// <returns></returns>
    public UnitImprovement getUnitImprovementInProgressByEntity(EntityData entity)
    {
        List<UnitImprovement> improvements = getAllUnitsImprovements();
        // Same scan as the done lookup but on in-progress state; level 0 never qualifies.
        int maximunLevel = 0;
        UnitImprovement maximunIm = null;
        foreach (UnitImprovement im in improvements)
        {
            if (im.EntityRelated == entity && im.isInProgress() && im.Level > maximunLevel)
            {
                maximunLevel = im.Level;
                maximunIm = im;
            }
        }
        return maximunIm;
    }

    public UnitImprovement getMinimunUnitImprovementByEntity(EntityData entity)
    {
        List<UnitImprovement> improvements = getAllUnitsImprovements();
        // The bar starts at 2, so only levels 0 and 1 can qualify; the lower one wins, or null if
        // neither exists.
        int minLevel = 2;
        UnitImprovement minIm = null;
        foreach (UnitImprovement im in improvements)
        {
            if (im.EntityRelated == entity && im.Level < minLevel)
            {
                minIm = im;
                minLevel = im.Level;
            }
        }
        return minIm;
    }

    public UnitImprovement getMaximunUnitImprovementByEntity(EntityData entity)
    {
        List<UnitImprovement> improvements = getAllUnitsImprovements();
        // Starting at 0 means that when only a level-0 entry exists, the result is null.
        int maxLevel = 0;
        UnitImprovement maxIm = null;
        foreach (UnitImprovement im in improvements)
        {
            if (im.EntityRelated == entity && im.Level > maxLevel)
            {
                maxIm = im;
                maxLevel = im.Level;
            }
        }
        return maxIm;
    }
    //Units End

    //Generals
    public GeneralImprovement getGeneralImprovementInProgressByType(GeneralImprovementType type)
    {
        List<GeneralImprovement> generalImprovements = getAllGeneralImprovements();
        int maximunLevel = 0;
        GeneralImprovement maximunIm = null;
        foreach (GeneralImprovement im in generalImprovements)
        {
            if (im.Type == type && im.isInProgress() && im.Level > maximunLevel)
            {
                maximunLevel = im.Level;
                maximunIm = im;
            }
        }
        return maximunIm;
    }
    public GeneralImprovement getCurrentGeneralImprovementByType(GeneralImprovementType type)
    {
        List<GeneralImprovement> improvements = getAllGeneralImprovements();
        // Starting at -1 lets a done level-0 general improvement count, unlike the unit version.
        int maximunLevel = -1;
        GeneralImprovement maximunIm = null;
        foreach (GeneralImprovement im in improvements)
        {
            if (im.Type == type && im.isDone() && im.Level > maximunLevel)
            {
                maximunLevel = im.Level;
                maximunIm = im;
            }
        }
        return maximunIm;
    }

    public GeneralImprovement getMinimunGeneralImprovementByType(GeneralImprovementType type)
    {
        List<GeneralImprovement> improvements = getAllGeneralImprovements();
        int minLevel = 2;
        GeneralImprovement minIm = null;
        foreach (GeneralImprovement im in improvements)
        {
            if (im.Type == type && im.Level < minLevel)
            {
                minIm = im;
                minLevel = im.Level;
            }
        }
        return minIm;
    }

    public GeneralImprovement getNextGeneralImprovementByType(GeneralImprovementType type)
    {
        GeneralImprovement current = this.getCurrentGeneralImprovementByType(type);
        List<GeneralImprovement> improvements = getAllGeneralImprovements();
        var nextLevel = current.Level;
        foreach (GeneralImprovement im in improvements)
        {
            
            // The same first-in-list-order rule as the unit version: the first entry above current
            // + 1 - 1 wins, not the lowest.
            if (im.Type == type && im.Level >= nextLevel + 1)
            {
                return im;
            }
        }

        return null;
    }

    public GeneralImprovement getMaximunGeneralImprovementByType(GeneralImprovementType type)
    {
        List<GeneralImprovement> improvements = getAllGeneralImprovements();
        int maxLevel = 0;
        GeneralImprovement maxIm = null;
        foreach (GeneralImprovement im in improvements)
        {
            if (im.Type == type && im.Level > maxLevel)
            {
                maxIm = im;
                maxLevel = im.Level;
            }
        }
        return maxIm;
    }

    public int getGeneralImprovementMaxLvlByType(GeneralImprovementType type)
    {
        List<GeneralImprovement> improvements = this.getAllGeneralImprovements();
        // Returns 0 when no improvement of the type exists.
        int maximunLevel = 0;
        foreach (GeneralImprovement im in improvements)
        {
            if (im.Type == type && im.Level > maximunLevel)
                maximunLevel = im.Level;
        }
        return maximunLevel;
    }
    //Generals End

    public List<GeneralImprovement> getGeneralImprovementsInProgress()
    {
        List<GeneralImprovement> gis = this.getAllGeneralImprovements();
        List<GeneralImprovement> res = new List<GeneralImprovement>();
        foreach(GeneralImprovement g in gis)
        {
            if (g.isInProgress())
            {
                res.Add(g);
            }
        }
        return res;
    }

    public List<UnitImprovement> getUnitImprovementsInProgress()
    {
        List<UnitImprovement> gis = this.getAllUnitsImprovements();
        List<UnitImprovement> res = new List<UnitImprovement>();
        foreach (UnitImprovement g in gis)
        {
            if (g.isInProgress())
            {
                res.Add(g);
            }
        }
        return res;
    }

    public int getUnitLimit()
    {
        // Reads Value1 of the highest done level of the type.
        return this.getCurrentGeneralImprovementByType(GeneralImprovementType.UnitLimitLevel).Value1;
    }

    public int getBreedingLimit() {
        return this.getCurrentGeneralImprovementByType(GeneralImprovementType.BreedingLimitLevel).Value1;
    }

    public bool hasAutoLoot()
    {
        // True once a done level above 0 exists.
        return (this.getCurrentGeneralImprovementByType(GeneralImprovementType.Autoloot).Level > 0);
    }

    public int getBreedingSlotAmount()
    {
        return Instance.getCurrentGeneralImprovementByType(GeneralImprovementType.SlotAmountBreeding).Value1;
    }

    public int getDeploySlotAmount()
    {
        return Instance.getCurrentGeneralImprovementByType(GeneralImprovementType.SlotAmountDeploy).Value1;
    }

    public int getMaximunDeploySlotAmount()
    {
        return getMaximunGeneralImprovementByType(GeneralImprovementType.SlotAmountDeploy).Value1;
    }

    public int getUnitInGameLimit()
    {
        return this.getCurrentGeneralImprovementByType(GeneralImprovementType.UnitInGameLimitLevel).Value1;
    }

    public int getDropPercentage()
    {
        return this.getCurrentGeneralImprovementByType(GeneralImprovementType.ResourcesDropLevel).Value1;
    }

    public int getMultiDropPercentage()
    {
        // Same level as getDropPercentage, but reads its second value.
        return this.getCurrentGeneralImprovementByType(GeneralImprovementType.ResourcesDropLevel).Value2;
    }
    //Serializacion

    public override string ToString()
    {
        string res;
        // Generals A and B with unit C give "A¿B¡C"; with no generals and no units the result is
        // "¡".
        if (this.generalImprovements.Count > 0)
        {
            res = this.generalImprovements[0].ToString();
            for (var i = 1; i < this.generalImprovements.Count; i++)
            {
                res += "¿"+this.generalImprovements[i];
            }
        }else
        {
            res = string.Empty;
        }

        if (this.unitImprovements.Count > 0)
        {
            res += "¡" + this.unitImprovements[0];
            for (var i = 1; i < this.unitImprovements.Count; i++)
            {
                res += "¿" + this.unitImprovements[i];
            }
        }
        else
        {
            // The separator is written even with no units, so the output always contains '¡' and
            // ParseAndLoad can split it.
            res += "¡";
        }
        
        return res;
    }

    public static void ParseAndLoad(string data)
    {
        // Index 0 is the general section and index 1 the unit section; empty items are skipped,
        // and each item is handed to its own type's ParseAndLoad.
        string[] splittedData = data.Split('¡');
        
        if (splittedData[0].Length > 0)
        {
            string[] generalsData = splittedData[0].Split('¿');
            foreach (string generalItem in generalsData)
            {
                if (generalItem.Length > 0)
                {
                    GeneralImprovement.ParseAndLoad(generalItem);
                }
                
            }
        }
        
        if (splittedData.Length > 1 && splittedData[1].Length > 0)
        {
            string[] unitData = splittedData[1].Split('¿');
            
            foreach (string unitItem in unitData)
            {
                if (unitItem.Length > 0)
                {
                    UnitImprovement.ParseAndLoad(unitItem);
                }
            }
        }
    }
}
