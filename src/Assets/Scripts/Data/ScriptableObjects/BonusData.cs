/*
 * Serializable set of bonus values (a time, hit points, speed, damage and hit rate). Unity fills
 * the private fields from the inspector, and code reads or overwrites them through matching
 * properties with no checks or conversion.
 */
using UnityEngine;
[System.Serializable]
public class BonusData{

    [SerializeField]
    private float bonusTime;
    [SerializeField]
    private int hp;
    [SerializeField]
    private float speed;
    [SerializeField]
    private int damage;
    [SerializeField]
    private float hitRate;
    public float BonusTime
    {
        get
        {
            return bonusTime;
        }

        set
        {
            bonusTime = value;
        }
    }

    public int HP
    {
        get
        {
            return hp;
        }

        set
        {
            hp = value;
        }
    }

    public float Speed
    {
        get
        {
            return speed;
        }

        set
        {
            speed = value;
        }
    }

    public int Damage
    {
        get
        {
            return damage;
        }

        set
        {
            damage = value;
        }
    }

    public float HitRate
    {
        get
        {
            return hitRate;
        }

        set
        {
            hitRate = value;
        }
    }
}
