using UnityEngine;

public class FixAnimSpeed : MonoBehaviour
{
    /// <summary>
    /// Target frames per second, 30 by default; this class only stores it.
    /// </summary>
    [SerializeField]
    private float desiredFPS = 30f;

    public float DesiredFPS
    {
        get
        {
            return desiredFPS;
        }
        set
        {
            desiredFPS = value;
        }
    }
}
