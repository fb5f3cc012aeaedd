/*
 * Shows the player's resources as ResourceInMM rows. Start clears the container, creates one row
 * per entry in the ResourcesInventory and registers for amount-change notifications. When a change
 * arrives, the matching row's Amount is updated. A resource with no row yet gets a new row and an
 * entry in resourceAmountDictionary.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ResourcesController : MonoBehaviour, ResourceSuscriptor.IResourceAmountChanged {
    public Transform resourcesContainer;
    public ResourceInMM resourceInMMPrefab;

    private ResourcesInventory resInv;

    /// <summary>
    /// Holds the rows made by createResource, which OnResourceAmountChanged searches by Resource.
    /// </summary>
    private List<ResourceInMM> resources = new List<ResourceInMM>();

    private Dictionary<Resource, int> resourceAmountDictionary = new Dictionary<Resource, int>();

    private void Start(){
        this.cleanExistingSlot();
        resInv = ResourcesInventory.getResourcesInventory();
        foreach (ResourceDetail resDet in resInv.ResourcesDetails) {
            this.createResource(resDet);
        }
        ResourceSuscriptor.Instance.addObserver(this);
    }

    public void cleanExistingSlot() {
        foreach (Transform child in resourcesContainer) {
            Destroy(child.gameObject);
        }
    }

    private void createResource(ResourceDetail resDet) {
        ResourceInMM res = Instantiate(resourceInMMPrefab);
        res.transform.SetParent(resourcesContainer);
        res.transform.localScale = Vector3.one;
        res.setResource(resDet);
        this.resources.Add(res);
    }

    public void OnResourceAmountChanged(ResourceDetail resourceDetail) {
        bool found = false;
        foreach (ResourceInMM res in this.resources) {
            // Rows are matched by Resource reference, and only the first match is updated.
            if(res.ResourceRelated == resourceDetail.Resource) {
                found = true;
                res.Amount = resourceDetail.Quantity;
                break;
            }
        }
        if (!found) {
            if (resourceAmountDictionary.ContainsKey(resourceDetail.Resource)) {
                resourceAmountDictionary[resourceDetail.Resource] = resourceDetail.Quantity;
            }
            else {
                resourceAmountDictionary.Add(resourceDetail.Resource, resourceDetail.Quantity);
            }
            this.createResource(resourceDetail);
        }
    }

    /// <summary>
    /// Unity's overloaded equality makes this false once the component has been destroyed, so a
    /// caller can tell whether this component is still alive.
    /// </summary>
    public bool exists() {
        return this != null;
    }
}
