/*
 * Holds tuned combat tables in one ScriptableObject asset and turns them into damage, status and
 * element-comparison results. The static helpers reach the asset through the lazily loaded
 * Instance and then scan two arrays. Attack type against unit type gives one damage multiplier.
 * Attacker element against defender element gives a second multiplier plus a status chance. Each
 * lookup returns the first matching row, and a pair with no row falls back to a multiplier of 1
 * and a chance of 0.
 */
using System;
using UnityEngine;

public class AttacksParameters : ScriptableObject
{

    [Serializable]
    private struct AttackEffect
    {
        public AttackType attackType;
        public UnitType unitType;
        public float points;
    }

    [Serializable]
    public struct ElementEffect
    {
        public Element attackElement;
        public Element defenderElement;
        public float points;
        public float probability;
    }

    private static AttacksParameters instance = null;
    public static AttacksParameters Instance
    {
        get
        {
            if (instance == null)
            {
                // Loads the asset named AttacksParameters from a Resources folder; if none is
                // found Load returns null and each later access tries again.
                instance = Resources.Load<AttacksParameters>("AttacksParameters");
            }

            return instance;
        }
    }

    [SerializeField]
    private AttackEffect[] attacksEffects;

    [SerializeField]
    private ElementEffect[] elementsEffects;

    [SerializeField]
    private float uneffectiveAttackPercentage = 0.6f;

    [SerializeField]
    private float effectiveAttackPercentage = 1.4f;

    public float UneffectiveAttackPercentage { get { return uneffectiveAttackPercentage; } }
    public float EffectiveAttackPercentage { get { return effectiveAttackPercentage; } }

    private float GetPoints(Element attackElement, Element defenderElement)
    {
        if (elementsEffects != null)
        {
            foreach (ElementEffect elementEffect in elementsEffects)
            {
                if (elementEffect.attackElement == attackElement && elementEffect.defenderElement == defenderElement)
                {
                    return elementEffect.points;
                }
            }
        }

        // A pair with no row leaves damage unchanged.
        return 1.0f;
    }

    private float GetPoints(AttackType attackType, UnitType unitType)
    {
        if (attacksEffects != null)
        {
            foreach (AttackEffect attackEffect in attacksEffects)
            {
                if (attackEffect.attackType == attackType && attackEffect.unitType == unitType)
                {
                    return attackEffect.points;
                }
            }
        }

        return 1.0f;
    }

    private float GetProbability(Element attackElement, Element defenderElement)
    {
        if (elementsEffects != null)
        {
            foreach (ElementEffect elementEffect in elementsEffects)
            {
                if (elementEffect.attackElement == attackElement && elementEffect.defenderElement == defenderElement)
                {
                    return elementEffect.probability;
                }
            }
        }

        // A pair with no row never applies a status.
        return 0.0f;
    }

    public static int CalcDamage(Attack attack, Entity defender)
    {
        // Both multipliers are applied before rounding: damage 10 with a type factor of 1.5 and an
        // element factor of 0.6 gives 9.
        return Mathf.RoundToInt(attack.Damage * Instance.GetPoints(attack.Type, defender.Type) * Instance.GetPoints(attack.Element, defender.Element));
    }

    public static StateData CalcStatus(Attack attack, Entity defender)
    {
        // The attack receives the status chance, and only a true result lets its element pick a
        // state; otherwise NEUTRAL reaches the default case and no state is returned.
        switch (attack.AddStatusAmount(Instance.GetProbability(attack.Element, defender.Element)) ? attack.Element : Element.NEUTRAL)
        {
            case Element.ICE:
                return StateData.GetFrostState();
            case Element.FIRE:
                return StateData.GetBurningState();
            case Element.ELECTRIC:
                return StateData.GetParalizedState();
            default:
                return null;
        }
    }

    public static float CompareStatus(Element elementA, Element elementB)
    {
        // The result is positive when A does more to B than B does to A: factors 1.5 and 0.5 give
        // 1.0, and two pairs with no rows give 0.
        return Instance.GetPoints(elementA, elementB) - Instance.GetPoints(elementB, elementA);
    }

}
