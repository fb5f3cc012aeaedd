/*
 * Sets a region card in the conquest menu to locked, in progress or completed from the saved
 * progress of the region's levels, all on Start. In progress shows passed levels out of the total;
 * completed shows stars earned out of three per level, or a completed label once every star is
 * earned. Two static helpers map a region key to its localization key and a region name string
 * back to a key.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegionController: MonoBehaviour {
    string zoneName; // Name of the KeyRegionName

    [SerializeField]
    KeyRegionName keyRegionName;

    [SerializeField]
    Text incompleteRegionNameTxt;
    [SerializeField]
    Text completeregionNameTxt;
    [SerializeField]
    Text completeLabelTxt;
    [SerializeField]
    Text levelsCompletedTxt;
    [SerializeField]
    Text starsCompletedTxt;
    [SerializeField]
    GameObject lockedGO;
    [SerializeField]
    GameObject incompleteGO;
    [SerializeField]
    GameObject completedGO;
    [SerializeField]
    Image completedBackgroundImg;
    [SerializeField]
    Sprite incompleteStarsSpr;
    [SerializeField]
    Sprite completeStarsSpr;

	void Start() {
		Lang lang = LanguageManager.Instance.GetLang();
		LevelData[] levels = LevelData.getLevelsForZone(keyRegionName);
		int levelsNro = levels.Length;
		LevelProgress levelProgress;
		int passedLevels = 0; // Nro of passed levels
		// Each level is worth three stars, e.g. 8 levels give 24.
		int maxStars = levelsNro * 3;
		int stars = 0; // Nro of objectives done
		bool allLocked = true; // for striked levels!

		zoneName = lang.getString(getDisplayName(keyRegionName));
		foreach(LevelData level in levels) {
			levelProgress = level.LevelProgress;
			passedLevels += levelProgress.Passed ? 1 : 0;
			stars += levelProgress.ObjectivesDone;
			allLocked &= levelProgress.Locked; // stays true only if all levels are locked
		}

		// An empty region also counts as locked; allLocked alone would stay true for it.
		if (levelsNro <= 0 || allLocked) {
			incompleteGO.SetActive(false);
			completedGO.SetActive(false);
			lockedGO.SetActive(true);
		} else {
			if (passedLevels < levelsNro) {
				// hide complete stats
				completedGO.SetActive(false);
				// write normal name
				incompleteRegionNameTxt.text = zoneName;
				// get level stats
				completeLabelTxt.text = lang.getString("ConquestRegion_Completed");
				// E.g. 5 of 8 levels passed reads "05/08".
				levelsCompletedTxt.text = passedLevels.ToString("00") + "/" + levelsNro.ToString("00");
			} else {
				// hide incomplete stats
				incompleteGO.SetActive(false);
				// write name
				completeregionNameTxt.text = zoneName;
				// get stars stats
				if (stars < maxStars) {
					// With 8 levels and 20 stars the card shows "20/24" on the incomplete-stars
					// background.
					completedBackgroundImg.sprite = incompleteStarsSpr;
					starsCompletedTxt.text = stars.ToString("00") + "/" + maxStars.ToString("00");
				} else {
					completedBackgroundImg.sprite = completeStarsSpr;
					starsCompletedTxt.text = lang.getString("ConquestRegion_Completed");
				}
			}
		}
	}

	public static string getDisplayName(KeyRegionName keyRegion) {
		switch (keyRegion) {
            // Returns localization keys, which Start passes to getString.
            case KeyRegionName.GUERRILLA: return "Warzone";
            case KeyRegionName.ROBOTS: return "Techno_City";
            case KeyRegionName.CLANS: return "Edo_Age";
            case KeyRegionName.UNUSED: return string.Empty;
			default: return "ERROR_REGION_NAME";
		}
	}

    public static KeyRegionName getKeyRegion(string keyRegionName)
    {
        switch (keyRegionName)
        {
            // Matching is exact and case-sensitive; any other string, including null, maps to
            // UNUSED.
            case "GUERRILLA": return KeyRegionName.GUERRILLA;
            case "ROBOTS": return KeyRegionName.ROBOTS;
            case "CLANS": return KeyRegionName.CLANS;
            default: return KeyRegionName.UNUSED;
        }
    }
}
