/*
 * Runs the splash screen. Awake backs up both inventories, hides the tap prompt and applies the
 * device language; animation events then call OnBackgroundFinished, which starts the logo after
 * logoStartWaitingTime, and OnSplashFinished, which enables tap-to-start with a blinking prompt
 * and a randomly timed Move animation. A touch or Fire1 starts loading the next scene in the
 * background, and Update lets it activate once loading reaches 0.9.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class Splash : MonoBehaviour {

    public float turnedOffTime = 0.5f;
    public float turnedOnTime = 0.5f;
    public Text touchToStartTxt;
    public float logoStartWaitingTime;

    Animator animator;
    AsyncOperation asyncLoading;

    bool enableTapToPlay;

    void Awake()
    {        
        UnitsInventory.getUnitsInventory().Backup();
        ResourcesInventory.getResourcesInventory().Backup();

        touchToStartTxt.enabled = false;

        animator = this.GetComponent<Animator>();

        LanguageManager.Instance.setSavedLanguage(Application.systemLanguage.ToString());

    }

    void Update()
    {
        if (enableTapToPlay)
        {
            if (Input.touchCount > 0 || Input.GetButtonDown("Fire1"))
            {
                // The null check keeps repeated taps from starting a second load.
                if ( asyncLoading == null )
                {
                    LoadLevelAsync();
                }
            }
        }

        // With allowSceneActivation false, Unity's load progress stops at 0.9, so reaching it
        // means loading is done and the scene may switch.
        if (asyncLoading != null && asyncLoading.progress >= 0.9f)
        {
            asyncLoading.allowSceneActivation = true;
            DalvoBexLogo.Instance.StopMusic();
            
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }
    
	public void OnBackgroundFinished()
    {
        Invoke("StartLogoAnimation", logoStartWaitingTime);
    }

    public void StartLogoAnimation()
    {
        GetComponent<Spriter2UnityDX.EntityRenderer>().enabled = true;
        GetComponent<Animator>().enabled = true;
    }

    public void OnSplashFinished()
    {
        TurnOnTapToBegin();
    }

    void LoadLevelAsync()
    {           
        // A missing LevelSelected key marks a first run: settings are reset, Level01 is stored and
        // the Game scene loads directly instead of the main menu.
        if ( PlayerPrefs.HasKey("LevelSelected"))
        {
            asyncLoading = SceneManager.LoadSceneAsync("MainMenu");
        }
        else
        {
            SettingsMenuController.staticReset();
            PlayerPrefs.SetString("LevelSelected", "Level01");
            asyncLoading = SceneManager.LoadSceneAsync("Game");
        }
        asyncLoading.allowSceneActivation = false;

        GameObject loadingPanel = LoadingPanelController.Instance.gameObject;
        if (loadingPanel != null)
        {
            loadingPanel.SetActive(true);
        }        
    }

   

    void TurnOnTapToBegin()
    {
        enableTapToPlay = true;
        StartCoroutine(FlashMessage());
        StartCoroutine(MakeMovementPeriodically());
    }

    IEnumerator FlashMessage()
    {
        while (this != null)
        {
            touchToStartTxt.enabled = !touchToStartTxt.enabled;
            // The wait follows the new state: turnedOnTime while visible, turnedOffTime while
            // hidden, 0.5 seconds each by default.
            yield return new WaitForSeconds((touchToStartTxt.enabled) ? turnedOnTime : turnedOffTime);
        }
    }

    IEnumerator MakeMovementPeriodically()
    {
        while (this != null)
        {
            // Waits between 3 and 5 seconds before each Move trigger.
            yield return new WaitForSeconds(4f + Random.Range(-1f, 1f));
            animator.SetTrigger("Move");
        }
    }
}
