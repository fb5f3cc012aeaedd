using UnityEngine;

public class CoroutineSingleton : MonoBehaviour
{
    private static CoroutineSingleton instance;

    /// <summary>
    /// Created on first access and kept across scene loads. It is recreated if the object is
    /// destroyed.
    /// </summary>
    public static CoroutineSingleton Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("CoroutineSingleton").AddComponent<CoroutineSingleton>();
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }
}
