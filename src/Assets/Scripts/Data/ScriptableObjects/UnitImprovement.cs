/*
 * Describes one level of improvement for an entity: new life, speed and attack values, plus a
 * GeneralImprovementCost that tracks progress and time. Damage, HitRate and Range forward to the
 * nested AttackConfiguration. The Improvement overrides for progress, time left, completion and
 * reset all delegate to the cost. ParseAndLoad writes saved state into the instance School already
 * holds instead of creating one.
 */
using System;
using UnityEngine;

/// <summary>
/// An improvement of an unit
/// </summary>
public class UnitImprovement : Improvement {

    /// <summary>
    /// Groups the stats of one attack under an alias that defaults to "Main".
    /// </summary>
    [Serializable]
    public class AttackConfiguration {
        [SerializeField]
        private string alias = "Main";

        [SerializeField]
        private int damage;

        [SerializeField]
        private float hitRate;

        [SerializeField]
        private float range;

        public string Alias {
            get {
                return alias;
            }

            set {
                alias = value;
            }
        }

        public int Damage {
            get {
                return damage;
            }

            set {
                damage = value;
            }
        }

        public float HitRate {
            get {
                return hitRate;
            }

            set {
                hitRate = value;
            }
        }

        public float Range {
            get {
                return range;
            }

            set {
                range = value;
            }
        }
    }

    [SerializeField]
    private EntityData entityRelated;

    [SerializeField]
    private GeneralImprovementCost cost;
    
    [Space]
    [Header("Improvement Parameters")]
    [SerializeField]
    private int life;

    [SerializeField]
    private float speed;

    [SerializeField]
    protected AttackConfiguration attackConfig;

    public EntityData EntityRelated {
		get {
			return entityRelated;
		}
		set {
			entityRelated = value;
		}
	}

	public GeneralImprovementCost Cost {
		get {
			return cost;
		}
		set {
			cost = value;
		}
	}

	public int Life {
		get {
			return life;
		}
		set {
			life = value;
		}
	}

	public float Speed {
		get {
			return speed;
		}
		set {
			speed = value;
		}
	}

    /// <summary>
    /// These forward to attackConfig, so they throw while attackConfig is null.
    /// </summary>
    public int Damage {
        get {
            return attackConfig.Damage;
        }
        set {
            attackConfig.Damage = value;
        }
    }

    public float HitRate {
        get {
            return attackConfig.HitRate;
        }
        set {
            attackConfig.HitRate = value;
        }
    }

    public float Range {
        get {
            return attackConfig.Range;
        }
        set {
            attackConfig.Range = value;
        }
    }

    public override float Progress {
        get { return Cost.Progress; }
        set { Cost.Progress = value; }
    }

    public override float TimeLeft {
        get {
            return cost.calcRemainingTime();
        }
    }

	public override string ToString() {
        return Level + "^" + entityRelated.name + "^" + cost.ToString();
    }

    /// <summary>
    /// Example: "2^Knight^cost" looks up the Knight improvement at level 2 in School and passes the
    /// third part to GeneralImprovementCost.ParseAndLoad.
    /// </summary>
    public static void ParseAndLoad(string data) {
        string[] parts = data.Split('^');
        int level = int.Parse(parts[0]);
        UnitImprovement unitImprovement = School.Instance.getUnitImprovementByEntityAndLevel(parts[1], level);
        GeneralImprovementCost.ParseAndLoad(unitImprovement, parts[2]);
    }

    /// <summary>
    /// Completion depends only on Progress, not on InProgress.
    /// </summary>
    public override bool isDone() {
        return cost.Progress >= 1f;
    }

    public override bool isInProgress() {
        return cost.InProgress;
    }

    public override void updateProgress() {
        Cost.updateProgress();
    }

    /// <summary>
    /// Stops the cost, clears progress through the Progress setter, then saves school data.
    /// </summary>
    public override void reset() {
        Cost.InProgress = false;
        Progress = 0;
        Persister.SaveSchoolData();
    }
}
