using UnityEngine;

public class DalvoBexLogo : MonoBehaviour
{
    [SerializeField][FMODUnity.EventRef]
    private string logoMusicEvent;

    private FMOD.Studio.EventInstance logoMusicEventInstance;

    public static DalvoBexLogo Instance { get; private set; }

    /// <summary>
    /// Music starts as soon as the logo wakes; Instance lets other code reach StopMusic.
    /// </summary>
    void Awake()
    {
        Instance = this;
        logoMusicEventInstance = FMODUnity.RuntimeManager.CreateInstance(logoMusicEvent);
        logoMusicEventInstance.start();
    }

    public void StopMusic()
    {
        logoMusicEventInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    void OnDestroy()
    {
        // Frees the FMOD instance created in Awake.
        logoMusicEventInstance.release();
    }
}
