/*
 * Backs the settings menu: it localises its labels, persists and applies sound volumes, switches
 * language and wipes all progress. Volumes are stored in PlayerPrefs and pushed to the FMOD mixer
 * buses.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SettingsMenuController : MenuController
{
    [SerializeField]
    private Text settingsTitleTxt;

    [SerializeField]
    private Text sfxTxt;
    [SerializeField]
    private Slider sfxSld;

    [SerializeField]
    private Text musicTxt;
    [SerializeField]
    private Slider musicSld;

    [SerializeField]
    private Text resetTxt;

    [SerializeField]
    private Text notificationsTxt;

    [SerializeField]
    private Text languageTxt;
    [SerializeField]
    private Text languageBtnTxt;

    [SerializeField]
    private Text selectLanguageTxt;

    [SerializeField]
    private Text englishTxt;

    [SerializeField]
    private Text spanishTxt;

    void Awake()
    {
        // Unsaved volumes default to 1, full volume.
        sfxSld.value = PlayerPrefs.GetFloat("sfx", 1);
        musicSld.value = PlayerPrefs.GetFloat("music", 1);
    }

    public void changeLanguage(string language)
    {
        // The new language is applied through LanguageManager, which then notifies its language
        // observers.
        LanguageManager.Instance.setSavedLanguage(language);
    }
	
	public override void OnLanguageChanged()
	{
		base.OnLanguageChanged();
		
		Lang lang = LanguageManager.Instance.GetLang();
		this.settingsTitleTxt.text = lang.getString("SettingsMenu_Title");
		this.sfxTxt.text = lang.getString("SettingsMenu_SFX");
		this.musicTxt.text = lang.getString("SettingsMenu_Music");
		this.resetTxt.text = lang.getString("SettingsMenu_Reset");
		this.notificationsTxt.text = lang.getString("SettingsMenu_Notifications");
        this.languageTxt.text = lang.getString("SettingsMenu_Language");
        this.selectLanguageTxt.text = lang.getString("SettingsMenu_SelectLanguage");
        this.englishTxt.text = lang.getString("English");
        this.spanishTxt.text = lang.getString("Spanish");

        // The saved language name doubles as the key for its own localised display name on the
        // language button.
        string currentLanguage = LanguageManager.Instance.getSavedLanguage();
        this.languageBtnTxt.text = lang.getString(currentLanguage);
    }

    public void SetSfxVolume(float volume)
    {
        PlayerPrefs.SetFloat("sfx", volume);
        // The value is saved first and then applied to the FMOD SFX bus, so it survives a restart
        // and takes effect at once.
        FMODUnity.RuntimeManager.GetBus("bus:/SFXS").setVolume(volume);
    }

    public void SetMusicVolume(float volume)
    {
        PlayerPrefs.SetFloat("music", volume);
        FMODUnity.RuntimeManager.GetBus("bus:/Music").setVolume(volume);
    }

    public void SetNotifications(float value)
    {
        bool setting = value > 0;
    }

    /// <summary>
    /// After wiping all data, loading the splash scene restarts the game from its first screen.
    /// </summary>
    public void Reset()
    {
        staticReset();
        SceneManager.LoadScene("Proto splash");
    }

    /// <summary>
    /// Static so it can be called without a settings menu instance.
    /// </summary>
    public static void staticReset()
    {
        UnitsInventory.getUnitsInventory().Reset();
        ResourcesInventory.getResourcesInventory().Reset();
        ConquestProgress.Instance.LevelsProgress.ForEach(obj => obj.Reset());
        UnitLocks.getUnitLocks().Reset();
        GameProgress.getGameProgress().Reset();
        LanguageManager.Instance.ResetLang();

        // Comes after the resets above and clears all saved preferences, including both volumes,
        // so they fall back to full volume next time.
        PlayerPrefs.DeleteAll();

        // Music is stopped on whichever controller is present, the level loader first, and
        // otherwise the master menu.
        if (LevelLoading.Instance != null)
        {
            LevelLoading.Instance.StopMusic();
        }
        else if (MasterMenuController.Instance != null)
        {
            MasterMenuController.Instance.StopMusic();
        }

        Persister.DeleteGameData();
		
		// Restores normal game speed in case the reset was triggered while time was paused or
		// scaled.
		Time.timeScale = 1;

        if(TimePlayedForEvents.Instance != null)
        {
            TimePlayedForEvents.Instance.TimePlayed = 0;
        }
    }
}
