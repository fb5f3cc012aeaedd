/*
 * Lazily created singleton that broadcasts resource amount changes to its observers.
 * postNotification calls OnResourceAmountChanged on each live observer. After the loop it drops
 * those that are null or whose exists() is false, so destroyed components leave the list without
 * calling removeObserver.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceSuscriptor {
    private static ResourceSuscriptor instance;

    private List<IResourceAmountChanged> observers = new List<IResourceAmountChanged>();

    private ResourceSuscriptor() { }

    public static ResourceSuscriptor Instance {
        get {
            if (instance == null) {
                instance = new ResourceSuscriptor();
            }
            return instance;
        }
    }

    public void addObserver(IResourceAmountChanged observer) {
        this.observers.Add(observer);
    }

    public void removeObserver(IResourceAmountChanged observer) {
        if (this.observers.Contains(observer)) {
            this.observers.Remove(observer);
        }
    }

    /// <summary>
    /// Removal is deferred to the second loop because changing observers inside the foreach would
    /// throw.
    /// </summary>
    public void postNotification(ResourceDetail resDet) {
        List<IResourceAmountChanged> observersToRemove = new List<IResourceAmountChanged>();
        foreach (IResourceAmountChanged observer in this.observers) {
            if (observer != null && observer.exists()) {
                observer.OnResourceAmountChanged(resDet);
            }
            else {
                observersToRemove.Add(observer);
            }
        }

        foreach (IResourceAmountChanged observer in observersToRemove) {
            observers.Remove(observer);
        }
    }

    /// <summary>
    /// Declares exists() itself rather than inheriting it from IMonoBehaviour.
    /// </summary>
    public interface IResourceAmountChanged {
        void OnResourceAmountChanged(ResourceDetail resourceDetail);
        bool exists();
    }
}
