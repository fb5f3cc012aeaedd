/*
 * Holds the player's resource stock as a lazily loaded singleton asset, answers amount and
 * affordability queries, and applies purchases and refunds. A change to an existing entry's
 * quantity is announced to ResourceSuscriptor for that entry, and each mutating method then asks
 * Persister to save. ToString and ParseAndSet convert the inventory plus the GlugCreator state to
 * and from text. Backup and Reset keep a snapshot of the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ResourcesInventory : ScriptableObject {

    private static ResourcesInventory resourcesInventory = null;

    [SerializeField]
    private List<ResourceDetail> resourcesDetails;

    [SerializeField]
    private GlugCreator glugCreator;

    private List<ResourceDetail> resourcesDetailCopy;
    private bool backupDone = false;

	/// <summary>
	/// On first call this loads the asset named ResourcesInventory and caches it in the static
	/// field; if the load returns null, the next call tries again.
	/// </summary>
	public static ResourcesInventory getResourcesInventory() {
        if (resourcesInventory == null) {
            resourcesInventory = Resources.Load<ResourcesInventory>("ResourcesInventory");
        }
        return resourcesInventory;
    }

	public List<ResourceDetail> ResourcesDetails {
		get {
			return resourcesDetails;
		}
	}

	public GlugCreator GlugCreator {
		get {
			return glugCreator;
		}
	}

    /// <summary>
    /// Matching is by Resource reference; a resource with no entry reports 0.
    /// </summary>
    public int getResourceAmount(Resource resource) {
        ResourceDetail resourceDetail = ResourcesDetails.Find(obj => {
            return obj.Resource == resource;
        });
        return (resourceDetail != null) ? resourceDetail.Quantity : 0;
    }

    public void addResource(ResourceDetail resourceDetail) {
        addResource(resourceDetail.Resource, resourceDetail.Quantity);
    }

    /// <summary>
    /// If several entries match, the last one wins. An existing entry is increased and announced; a
    /// new entry is appended and the list is re-sorted by SortOrder, with no notification.
    /// </summary>
    public void addResource(Resource resourceRelated, int amount = 1) {
        ResourceDetail resourceDetail = null;
        foreach (ResourceDetail rd in ResourcesDetails) {
            if (rd.Resource == resourceRelated) {
                resourceDetail = rd;
            }
        }
        if (resourceDetail != null) {
            resourceDetail.Quantity += amount;
            ResourceSuscriptor.Instance.postNotification(resourceDetail);
        }
        else {
            ResourcesDetails.Add(new ResourceDetail(resourceRelated, amount));
            ResourcesDetails.Sort();
        }
        Persister.SaveResourcesInventory();
    }

    /// <summary>
    /// Returns false at the first cost entry that is missing from the inventory or short of unit
    /// cost times amount; e.g. cost 3 wood, amount 4 and 10 wood in stock give 10 &lt; 12, so
    /// false. An entity with no costs is affordable.
    /// </summary>
    public bool canBuy(EntityData entityData, int amount = 1) {
        bool founded;
        foreach (ResourceDetail rdb in entityData.ResourceDetails) {
            founded = false;
            foreach (ResourceDetail rdi in ResourcesDetails) {
                if(rdi.Resource == rdb.Resource) {
                    founded = true;
                    if(rdi.Quantity < rdb.Quantity * amount) {
                        return false;
                    }
                    break;
                }
            }
            if (!founded) {
                return false;
            }
        }
        return true;
    }


    /// <summary>
    /// Minimum over cost entries of stock / unit cost, using integer division; e.g. 10 wood at 3
    /// and 7 stone at 2 give min(3, 3) = 3. A missing resource gives 0, no costs gives
    /// Int32.MaxValue, and a unit cost of 0 throws DivideByZeroException.
    /// </summary>
    public int getMaximunBuyableUnits(EntityData entityData) {
        int amount = Int32.MaxValue;
        bool founded;
        foreach (ResourceDetail rdb in entityData.ResourceDetails) {
            founded = false;
            foreach (ResourceDetail rdi in ResourcesDetails) {
                if (rdi.Resource == rdb.Resource) {
                    founded = true;
                    amount = Mathf.Min(rdi.Quantity / rdb.Quantity, amount);
                    break;
                }
            }
            if (!founded) {
                return 0;
            }
        }
        return amount;
    }

    /// <summary>
    /// Subtracts unit cost times amount without checking stock, which canBuy does separately; cost
    /// resources absent from the inventory are skipped.
    /// </summary>
    public void buy(EntityData entityData, int amount = 1) {
        foreach (ResourceDetail rdb in entityData.ResourceDetails) {
            foreach (ResourceDetail rdi in ResourcesDetails) {
                if (rdi.Resource == rdb.Resource) {
                    rdi.Quantity -= rdb.Quantity * amount;
                    ResourceSuscriptor.Instance.postNotification(rdi);
                    break;
                }
            }
        }
        Persister.SaveResourcesInventory();
    }

    /// <summary>
    /// Chooses the cost list by the improvement's runtime type; any other subtype makes the
    /// GeneralImprovement cast null and throws. Each cost is subtracted once.
    /// </summary>
    public void buy(Improvement improvement) {
        List<ResourceDetail> cost = (improvement is UnitImprovement) ? 
                                        (improvement as UnitImprovement).Cost.ResourceDetails :
                                        (improvement as GeneralImprovement).Cost.ResourceDetails;
        foreach (ResourceDetail rdb in cost) {
            foreach (ResourceDetail rdi in ResourcesDetails) {
                if (rdi.Resource == rdb.Resource) {
                    rdi.Quantity -= rdb.Quantity;
                    ResourceSuscriptor.Instance.postNotification(rdi);
                    break;
                }
            }
        }
        Persister.SaveResourcesInventory();
    }

    /// <summary>
    /// Adds back unit cost times amount, the reverse of buy(EntityData, int) called with the same
    /// amount.
    /// </summary>
    public void cancelBuy(EntityData entityData, int amount) {
        foreach (ResourceDetail rdb in entityData.ResourceDetails) {
            foreach (ResourceDetail rdi in ResourcesDetails) {
                if (rdi.Resource == rdb.Resource) {
                    rdi.Quantity += rdb.Quantity * amount;
                    ResourceSuscriptor.Instance.postNotification(rdi);
                    break;
                }
            }
        }
        Persister.SaveResourcesInventory();
    }

    /// <summary>
    /// Example: 5 Wood and 2 Gold become "5;Wood¿2;Gold¡" followed by the GlugCreator text; with no
    /// entries the string starts with '¡'.
    /// </summary>
    public override string ToString() {
        string data;
        if (resourcesDetails.Count > 0) {
            data = resourcesDetails[0].ToString();
            for (int i = 1; i < resourcesDetails.Count; i++) {
                data += "¿" + resourcesDetails[i];
            }
        }
        else {
            data = string.Empty;
        }
        data += "¡" + this.GlugCreator.ToString();
        return data;
    }

    /// <summary>
    /// Clears the singleton's list before parsing, so the old contents are lost even if a later
    /// entry fails. Empty segments are skipped, and the input must contain '¡' or splitted[1]
    /// throws.
    /// </summary>
    public static void ParseAndSet(string data) {
        ResourcesInventory ri = ResourcesInventory.getResourcesInventory();
        string[] splitted = data.Split('¡');
        ri.resourcesDetails.Clear();
        if (splitted[0].Length > 0) {
            string[] resources = splitted[0].Split('¿');
            for (int i = 0; i < resources.Length; i++) {
                if (resources[i].Length > 0) {
                    ri.resourcesDetails.Add(ResourceDetail.Parse(resources[i]));
                }
            }
        }
        ri.GlugCreator.ParseAndSet(splitted[1]);
    }
    /// <summary>
    /// Only the first call takes a snapshot; later calls keep that first copy.
    /// </summary>
    public void Backup() {
        if (!backupDone) {
            backupDone = true;
            resourcesDetailCopy = ArrayUtils.Clone(resourcesDetails);
        }
    }
    /// <summary>
    /// Without a prior Backup nothing changes; the snapshot is kept, so Reset can run repeatedly.
    /// </summary>
    public void Reset() {
        if (resourcesDetailCopy != null) {
            resourcesDetails = ArrayUtils.Clone(resourcesDetailCopy);
        }
    }
}
