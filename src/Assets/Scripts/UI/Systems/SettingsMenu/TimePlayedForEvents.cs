using UnityEngine;

public class TimePlayedForEvents : MonoBehaviour
{
    public static TimePlayedForEvents Instance { get; private set; }

    public float TimePlayed { get; set; }

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        // Unscaled time keeps counting when timeScale is changed or set to 0.
        TimePlayed += Time.unscaledDeltaTime;
    }
}
