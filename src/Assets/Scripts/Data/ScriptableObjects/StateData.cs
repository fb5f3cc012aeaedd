/*
 * Describes a status effect as a Unity asset: duration, damage per second, time speed, material,
 * prefab and a replacement prefab name. Frost, burning and paralysis are three assets loaded by
 * path from Resources, and both the Element mapping and the immunity check compare this asset
 * against them.
 */
using UnityEngine;

public class StateData : ScriptableObject {
    /// <summary>
    /// Each member is a distinct bit, so several flags can be combined with | and tested with
    /// &amp;.
    /// </summary>
    public enum StateFlag {
        BURNING = 1 << 0,
        FROST = 1  << 1,
        PARALIZED = 1 << 2
    }

    [SerializeField]
    private float duration;

    [SerializeField]
    private int damagePerSecond;

    [SerializeField]
    private Material stateMaterial;

    [SerializeField]
    private GameObject statePrefab;

    [SerializeField]
    private string replacePrefabName;
    [SerializeField]
    private float timeSpeed = 1f;

    public float Duration {
        get { return duration; }
    }

    public int DamagePerSecond {
        get { return damagePerSecond; }
    }

    public float TimeSpeed {
        get { return timeSpeed; }
    }

    public Material StateMaterial {
        get { return stateMaterial; }
    }

    public GameObject StatePrefab {
        get { return statePrefab; }
    }

    public string ReplacePrefabName {
        get { return replacePrefabName; }
    }

    public static StateData GetFrostState() {
        return Resources.Load<StateData>("States/Frost");
    }

    public static StateData GetBurningState() {
        return Resources.Load<StateData>("States/Burning");
    }
    public static StateData GetParalizedState() {
        return Resources.Load<StateData>("States/Paralized");
    }

    public Element AsElement() {
        // Matches only when this is the same object Resources returns for that path; any other
        // asset gives NEUTRAL.
        if (this == GetFrostState()) {
            return Element.ICE;
        } else if (this == GetBurningState()) {
            return Element.FIRE;
        }else if (this == GetParalizedState()) {
            return Element.ELECTRIC;
        }
        return Element.NEUTRAL;
    }

    public bool isImmune(StateFlag flag) {
        // Example: flag FROST | BURNING (3) on the frost asset gives 3 & 2 = 2, so true; on the
        // paralysis asset 3 & 4 = 0, so false.
        return ((this == GetFrostState() && (flag & StateFlag.FROST) != 0)
            || (this == GetBurningState() && (flag & StateFlag.BURNING) != 0) 
            || (this == GetParalizedState() && (flag & StateFlag.PARALIZED) != 0));
    }
}
