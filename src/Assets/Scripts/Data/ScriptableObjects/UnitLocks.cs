using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The locks of the game, if it isn't in this list, it's locked.
/// </summary>
public class UnitLocks : ScriptableObject {

    private static UnitLocks unitLocks = null;

    [Serializable]
    public class UnitProgressDetail {

        [SerializeField]
        private EntityData entityDataRelated;

        [SerializeField]
        private List<ResourceDetail> cost;

        [SerializeField]
        private bool startLocked = true;

        [SerializeField]
        private bool isLocked = true;

		public UnitProgressDetail() { }
		
		public EntityData EntityDataRelated {
			get {
				return entityDataRelated;
			}
		}

		public bool StartLocked {
			get {
				return startLocked;
			}
			set {
				startLocked = value;
			}
		}

		public List<ResourceDetail> Cost {
			get {
				return cost;
			}
		}

		public bool IsLocked {
			get {
				return isLocked;
			}
			set {
				isLocked = value;
			}
		}

        public override string ToString() {
            return this.isLocked + ";" + this.entityDataRelated.name;
        }

        /// <summary>
        /// Expects one "isLocked;assetName" entry as written by ToString. The unit is loaded from
        /// Resources/Units and must already be in entities.
        /// </summary>
        public static void ParseAndSet(string data, List<UnitProgressDetail> entities) {
            string[] parts = data.Split(';');
            bool isLocked = Boolean.Parse(parts[0]);
            EntityData entityData = Resources.Load("Units/" + parts[1]) as EntityData;
            entities.Find(obj => {
                return obj.EntityDataRelated == entityData;
            }).IsLocked = isLocked;
        }
    }

    [SerializeField]
    private List<UnitProgressDetail> entities;

    public List<UnitProgressDetail> Entities {
        get {
            return entities;
        }
    }

    public static UnitLocks getUnitLocks() {
        if (unitLocks == null) {
            unitLocks = Resources.Load<UnitLocks>("UnitLocks");
        }
        return unitLocks;
    }

    /// <summary>
    /// A unit missing from the list counts as locked.
    /// </summary>
    public bool isLocked(EntityData entity) {
        return entities.Find(obj => {
            return obj.EntityDataRelated == entity;
        })?.IsLocked ?? true;
    }

    /// <summary>
    /// Here, as in unlock and lockUnit, the entity must be in the list, or Find yields null and the
    /// member access throws.
    /// </summary>
    public List<ResourceDetail> getCost(EntityData entity) {
        return entities.Find(obj => {
            return obj.EntityDataRelated == entity;
        }).Cost;
    }

    /// <summary>
    /// Also sets the matching school improvement to full progress, then saves both lock and school
    /// data.
    /// </summary>
    public void unlock(EntityData entity) {
        entities.Find(obj => {
            return obj.EntityDataRelated == entity;
        }).IsLocked = false;
        School.Instance.getMinimunUnitImprovementByEntity(entity).Progress = 1f;
        Persister.SaveUnitLocks();
        Persister.SaveSchoolData();
    }

    public void lockUnit(EntityData entity) {
        entities.Find(obj => {
            return obj.EntityDataRelated == entity;
        }).IsLocked = true;
        Persister.SaveUnitLocks();
    }

    /// <summary>
    /// Only restores the in-memory flags and persists nothing.
    /// </summary>
    public void Reset() {
        entities.ForEach(obj => { obj.IsLocked = obj.StartLocked; });
    }

    /// <summary>
    /// Each unlock saves both files, so this writes once per locked unit.
    /// </summary>
    public void UnlockEverything() {
        entities.ForEach(obj => { 
            if(obj.IsLocked) {
                unlock(obj.EntityDataRelated);
            } 
        });
    }
    
    /// <summary>
    /// Entries are joined by '¿' and fields by ';', so unit asset names must contain neither. An
    /// empty list gives an empty string.
    /// </summary>
    public override string ToString() {
        string data;
        if (entities.Count > 0) {
            data = entities[0].ToString();
            for(int i = 1; i < entities.Count; i++) {
                data += "¿" + entities[i].ToString();
            }
        } else {
            data = string.Empty;
        }
        return data;
    }

    /// <summary>
    /// Empty segments are skipped, so an empty string changes nothing.
    /// </summary>
    public static void ParseAndLoad(string data) {
        string[] parts = data.Split('¿');
        for (int i = 0; i < parts.Length; i++) {
            if(parts[i].Length > 0) {
                UnitProgressDetail.ParseAndSet(parts[i], UnitLocks.getUnitLocks().entities);
            }
        }
    }
}
