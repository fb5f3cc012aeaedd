/*
 * Lazily builds one shared list of LevelProgress assets loaded from Resources and looks entries up
 * by level name. It also turns the whole list into a single '¿'-separated string, and back, for
 * saving.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class ConquestProgress
{
    private static ConquestProgress instance;

    private List<LevelProgress> levelsProgress;

    private ConquestProgress()
    {
        
    }

    public static ConquestProgress Instance
    {
        get
        {
            // The first access loads every LevelProgress under Levels/Progress/, and later
            // accesses return that same list without reloading.
            if (instance == null)
            {
                instance = new ConquestProgress();
                instance.levelsProgress = new List<LevelProgress>(Resources.LoadAll<LevelProgress>("Levels/Progress/"));
            }
            return instance;
        }
    }

    public List<LevelProgress> LevelsProgress
    {
        get { return levelsProgress; }

    }

    public LevelProgress GetLevelProgress(string level)
    {
        // List.Find gives null when no entry's level has the given name.
        return levelsProgress.Find(obj => obj.Level.name == level);
    }

    public override string ToString()
    {
        string data;
        if (levelsProgress.Count > 0)
        {
            data = levelsProgress[0].ToString();
            for (int i = 1; i < levelsProgress.Count; i++)
            {
                // Entries A, B and C become A¿B¿C, which ParseAndLoad splits back on the same
                // character.
                data += "¿" + levelsProgress[i];
            }
        }
        else
        {
            data = string.Empty;
        }

        return data;
    }

    public static void ParseAndLoad(string data)
    {
        string[] levelsProgressData = data.Split('¿');
        for (int i = 0; i < levelsProgressData.Length; i++)
        {
            // Empty chunks are skipped, so an empty saved string loads nothing.
            if (levelsProgressData[i].Length > 0)
            {
                LevelProgress.ParseAndLoad(levelsProgressData[i]);
            }
        }
    }
}
