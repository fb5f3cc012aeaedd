/*
 * Defines a resource asset with display data (icon, empty icon, display name), a sort order, a
 * currency flag and a link to a ResourceInGame. GetAllResources collects the loaded Resource
 * assets and, by default, drops the currency ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class Resource : ScriptableObject {

    [SerializeField]
    private ResourceInGame resourceRelated;

    [SerializeField]
    private Sprite icon;
    [SerializeField]
    private Sprite emptyIcon;
    [SerializeField]
    private string nameToDisplay;
    [SerializeField]
    private int sortOrder;
    [SerializeField]
    private bool isCurrency;

    public ResourceInGame ResourceRelated {
		get {
			return resourceRelated;
		}
        set {
            resourceRelated = value;
        }
	}

	public Sprite Icon {
		get {
			return icon;
		}
		set {
			icon = value;
		}
	}

	public Sprite EmptyIcon {
		get {
			return emptyIcon;
		}
		set {
			emptyIcon = value;
		}
	}

	public string NameToDisplay {
		get {
			return nameToDisplay;
		}
		set {
			nameToDisplay = value;
		}
	}

	/// <summary>
	/// SortOrder has no setter; ResourceDetail.CompareTo reads it to order inventory entries.
	/// </summary>
	public int SortOrder {
		get {
			return sortOrder;
		}
	}

	public bool IsCurrency {
		get {
			return isCurrency;
		}
		set {
			isCurrency = value;
		}
	}

    public static List<Resource> GetAllResources(bool exceptCurrency = true) {
        // FindObjectsOfTypeAll only sees objects currently loaded in memory, so the result depends
        // on which Resource assets have been loaded so far.
        List<Resource> resources = new List<Resource>(UnityEngine.Resources.FindObjectsOfTypeAll<Resource>());
        if (exceptCurrency) {
            resources.RemoveAll(res => { return res.IsCurrency; });
        }
        return resources;
    }

}
