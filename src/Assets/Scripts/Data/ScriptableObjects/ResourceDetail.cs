/*
 * Pairs a Resource with a quantity and orders pairs by the resource's SortOrder. It converts a
 * pair to and from a "quantity;assetName" string, and Parse loads the resource by name from the
 * GameResources folder, so the text round-trips only for assets stored there.
 */
using System;
using UnityEngine;

[Serializable]
public class ResourceDetail : IComparable, ICloneable{

    [SerializeField]
    private Resource resource;

    [SerializeField]
    private int quantity;

    public ResourceDetail(Resource resource) : this(resource, 1) {
    }

    public ResourceDetail(Resource resource, int quantity) {
        this.resource = resource;
        this.quantity = quantity;
    }

	public Resource Resource {
		get {
			return resource;
		}
		set {
			resource = value;
		}
	}

	public int Quantity {
		get {
			return quantity;
		}
		set {
			quantity = value;
		}
	}

	/// <summary>
	/// An argument that is not a ResourceDetail compares as equal (0), and a null Resource on
	/// either side throws.
	/// </summary>
	public int CompareTo(object obj) {
        if (obj is ResourceDetail) {
            ResourceDetail other = (ResourceDetail) obj;
            return this.Resource.SortOrder.CompareTo(other.Resource.SortOrder);
        }
        return 0;
    }

    public object Clone() {
        return new ResourceDetail(this.Resource, this.Quantity);
    }

    public override string ToString() {
        return quantity + ";" +resource.name;
    }

    public static ResourceDetail Parse(string data) {
        string[] parts = data.Split(';');
        int quantity = Int32.Parse(parts[0]);
        // A name not found under GameResources gives a null Resource, not an exception.
        Resource resource = Resources.Load<Resource>("GameResources/" + parts[1]);
        return new ResourceDetail(resource, quantity);
    }
    
}
