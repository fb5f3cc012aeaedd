/*
 * Coordinates the main menu scene. A lazily found singleton exposes the menu list and the unit
 * info panel, plays the menu music event, and lets menus stop that music or set its parameters. On
 * Start, a PassData object left in the scene picks which menu to open and is then destroyed. Start
 * also launches the inventory and progress checks as coroutines.
 */
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

public class MasterMenuController : MonoBehaviour
{
    static MasterMenuController instance;

    [SerializeField]
    [EventRef]
    string mainMenuMusicEvent;
    FMOD.Studio.EventInstance mainMenuMusicEventInstance;
    [SerializeField]
    List<MenuController> menues;
    [SerializeField]
    UnitInfoController infoController;

    public static MasterMenuController Instance
    {
        get
        {
            if (instance == null)
            {
                // Searches the scene on first access and caches the result; it stays null if no
                // such object exists.
                instance = FindObjectOfType<MasterMenuController>();
            }

            return instance;
        }
    }
    public string MainMenuMusicEvent { get { return mainMenuMusicEvent; } }
    public List<MenuController> Menues { get { return menues; } }
    public UnitInfoController InfoController { get { return infoController; } }

    // Start is called before the first frame update
    void Start()
    {
        PassData passData = FindObjectOfType<PassData>();
        if (passData != null)
        {
            if (passData.name == "ExitToLvlSelect")
            {
                Menues.Find(obj => obj as LevelMenuController != null).Activate();
            }
            else if (passData.name == "ExitToUnitSend")
            {
                Menues.Find(obj => obj as LevelMenuController != null).Activate();
            }
            // Removed once read, so the marker does not stay in the scene.
            Destroy(passData.gameObject);
        }


        mainMenuMusicEventInstance = RuntimeManager.CreateInstance(MainMenuMusicEvent);
        mainMenuMusicEventInstance.start();



        // Runs on this object, so these checks stop if the menu controller is destroyed.
        StartCoroutine(UnitsInventory.getUnitsInventory().checkUnitCreated(0));
        StartCoroutine(GameProgress.getGameProgress().checkUnitImproved(0));
        StartCoroutine(GameProgress.getGameProgress().checkGeneralImprovementDone(0));




    }

    public void StopMusic()
    {
        mainMenuMusicEventInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    public void SetMusicParameter(string parameterName, float parameter)
    {
        mainMenuMusicEventInstance.setParameterValue(parameterName, parameter);
    }
}
