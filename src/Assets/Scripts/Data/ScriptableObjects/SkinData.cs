/*
 * Stores an editable list of SkinPart entries, each naming a part and the bone it applies to, with
 * an optional sprite and a flag for reusing the parent's sprite. Parts returns the list itself, so
 * callers change it in place.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unit appareance informations and customizations.
/// Child entites could have custom assets.
/// </summary>
public class SkinData : ScriptableObject {

    [SerializeField]
    private List<SkinPart> parts = new List<SkinPart>();
    /// <summary>
    /// Data for aplying skin changes to the unit
    /// </summary>
    [System.Serializable]
    public class SkinPart {
        [SerializeField]
        private string partName;
        [SerializeField]
        private string boneName;
        public Sprite spriteRef;
        public bool usesParentSprite;

        /// <summary>
        /// The two-argument form leaves spriteRef null and sets usesParentSprite to true.
        /// </summary>
        public SkinPart(string partName, string boneName) : this(partName, boneName, null, true){}
        
        public SkinPart(string partName, string boneName, Sprite spriteRef, bool usesParentSprite) {
            this.partName = partName;
            this.boneName = boneName;
            this.spriteRef = spriteRef;
            this.usesParentSprite = usesParentSprite;
        }

        public string BoneName {
            get {
                return boneName;
            }
        }

        /// <summary>
        /// partName can only be read through ToString; boneName has its own getter.
        /// </summary>
        public override string ToString() {
            return partName;
        }
    }

    public List<SkinPart> Parts {
		get {
			return parts;
		}
    }
    
}
