using System.Collections.Generic;
using UnityEngine;

public class UnitImprovementMultiAttack : UnitImprovement {

    [SerializeField]
    private List<AttackConfiguration> otherAttacksConfig;

    /// <summary>
    /// Returns the attack config specified in the given number
    /// 0 means primary attack.
    /// </summary>
    public AttackConfiguration getAttackConfig(int nro) {
        if (nro <= 0) {
            return attackConfig;
        } else if (nro - 1 < otherAttacksConfig.Count) {
            return otherAttacksConfig[nro - 1];
        } else {
            return null;
        }
    }
}
