/*
 * Lazily created singleton that passes improvement events to two separate observer lists. One list
 * is for unit improvements, the selection and level-up of an EntityData. The other is for general
 * improvements, the selection and level-up of a GeneralImprovementType. Each post method calls
 * every observer that is non-null and whose exists() returns true, and collects the rest. It
 * removes those only after the loop. Observers add themselves, usually in Start, and adding the
 * same one twice means it is notified twice.
 */
using System.Collections.Generic;
using UnityEngine;

public class ImprovementSuscriptor {
    private static ImprovementSuscriptor instance;

    /// <summary>
    /// The private constructor forces all access through Instance.
    /// </summary>
    private ImprovementSuscriptor() { }

    public static ImprovementSuscriptor Instance {
        get {
            // Created on first access; this check is not synchronized.
            if (instance == null) {
                instance = new ImprovementSuscriptor();
            }
            return instance;
        }
    }

    private List<IUnitImprovement> unitImprovementObservers = new List<IUnitImprovement>();
    /// <summary>
    /// No duplicate check; removeObserver takes out only the first matching entry.
    /// </summary>
    public void addObserver(IUnitImprovement observer) {
        unitImprovementObservers.Add(observer);
    }
    public void removeObserver(IUnitImprovement observer) {
        if (unitImprovementObservers.Contains(observer)) {
            unitImprovementObservers.Remove(observer);
        }
    }
    public void postSelectedNotification(EntityData unitSelected) {
        // Stale observers are gathered here and removed after the loop, since removing inside the
        // foreach would invalidate the enumerator; the same applies if a handler adds or removes
        // observers during the loop.
        List<IUnitImprovement> observersToRemove = new List<IUnitImprovement>();
        foreach (IUnitImprovement observer in unitImprovementObservers) {
            // exists() catches destroyed MonoBehaviours whose C# reference is still non-null.
            if (observer != null && observer.exists()) {
                observer.OnUnitSelected(unitSelected);
            }
            else {
                observersToRemove.Add(observer);
            }
        }

        foreach (IUnitImprovement observer in observersToRemove) {
            removeObserver(observer);
        }
    }
    public void postImprovedNotification(EntityData unitImproved) {
        List<IUnitImprovement> observersToRemove = new List<IUnitImprovement>();
        foreach (IUnitImprovement observer in unitImprovementObservers) {
            if (observer != null && observer.exists()) {
                observer.OnUnitLeveledUp(unitImproved);
            }
            else {
                observersToRemove.Add(observer);
            }
        }

        foreach (IUnitImprovement observer in observersToRemove) {
            removeObserver(observer);
        }
    }

    /// <summary>
    /// Kept apart from the unit list, so a class that implements both interfaces must register
    /// through each addObserver overload.
    /// </summary>
    private List<IGeneralImprovement> generalImprovementObservers = new List<IGeneralImprovement>();
    public void addObserver(IGeneralImprovement observer) {
        generalImprovementObservers.Add(observer);
    }
    public void removeObserver(IGeneralImprovement observer) {
        if (generalImprovementObservers.Contains(observer)) {
            generalImprovementObservers.Remove(observer);
        }
    }
    public void postSelectedNotification(GeneralImprovementType improvementSelected) {
        List<IGeneralImprovement> observersToRemove = new List<IGeneralImprovement>();
        foreach (IGeneralImprovement observer in generalImprovementObservers) {
            if (observer != null && observer.exists()) {
                observer.OnImprovementSelected(improvementSelected);
            }
            else {
                observersToRemove.Add(observer);
            }
        }

        foreach (IGeneralImprovement observer in observersToRemove) {
            removeObserver(observer);
        }
    }
    public void postImprovedNotification(GeneralImprovementType improvementImproved) {
        List<IGeneralImprovement> observersToRemove = new List<IGeneralImprovement>();
        foreach (IGeneralImprovement observer in generalImprovementObservers) {
            if (observer != null && observer.exists()) {
                observer.OnImprovementLeveledUp(improvementImproved);
            }
            else {
                observersToRemove.Add(observer);
            }
        }

        foreach (IGeneralImprovement observer in observersToRemove) {
            removeObserver(observer);
        }
    }

    /// <summary>
    /// Both interfaces extend IMonoBehaviour, whose exists() the post methods use to prune
    /// observers.
    /// </summary>
    public interface IUnitImprovement : IMonoBehaviour {
        void OnUnitSelected(EntityData unitSelected);
        void OnUnitLeveledUp(EntityData unitLeveledUp);
    }

    public interface IGeneralImprovement : IMonoBehaviour {
        void OnImprovementSelected(GeneralImprovementType improvementSelected);
        void OnImprovementLeveledUp(GeneralImprovementType improvementLeveledUp);
    }
}
