using System.Collections.Generic;
using UnityEngine;

public class ImprovementSuscriptor {
    private static ImprovementSuscriptor instance;

    private ImprovementSuscriptor() { }

    public static ImprovementSuscriptor Instance {
        get {
            if (instance == null) {
                instance = new ImprovementSuscriptor();
            }
            return instance;
        }
    }

    private List<IUnitImprovement> unitImprovementObservers = new List<IUnitImprovement>();
    public void addObserver(IUnitImprovement observer) {
        unitImprovementObservers.Add(observer);
    }
    public void removeObserver(IUnitImprovement observer) {
        if (unitImprovementObservers.Contains(observer)) {
            unitImprovementObservers.Remove(observer);
        }
    }
    public void postSelectedNotification(EntityData unitSelected) {
        List<IUnitImprovement> existingList = new List<IUnitImprovement>();
        foreach (IUnitImprovement observer in unitImprovementObservers) {
            if (observer != null && observer.exists()) {
                observer.OnUnitSelected(unitSelected);
            }
            else {
                existingList.Add(observer);
            }
        }

        foreach (IUnitImprovement observer in existingList) {
            removeObserver(observer);
        }
    }
    public void postImprovedNotification(EntityData unitImproved) {
        List<IUnitImprovement> existingList = new List<IUnitImprovement>();
        foreach (IUnitImprovement observer in unitImprovementObservers) {
            if (observer != null && observer.exists()) {
                observer.OnUnitLeveledUp(unitImproved);
            }
            else {
                existingList.Add(observer);
            }
        }

        foreach (IUnitImprovement observer in existingList) {
            removeObserver(observer);
        }
    }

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
        List<IGeneralImprovement> existingList = new List<IGeneralImprovement>();
        foreach (IGeneralImprovement observer in generalImprovementObservers) {
            if (observer != null && observer.exists()) {
                observer.OnImprovementSelected(improvementSelected);
            }
            else {
                existingList.Add(observer);
            }
        }

        foreach (IGeneralImprovement observer in existingList) {
            removeObserver(observer);
        }
    }
    public void postImprovedNotification(GeneralImprovementType improvementImproved) {
        List<IGeneralImprovement> existingList = new List<IGeneralImprovement>();
        foreach (IGeneralImprovement observer in generalImprovementObservers) {
            if (observer != null && observer.exists()) {
                observer.OnImprovementLeveledUp(improvementImproved);
            }
            else {
                existingList.Add(observer);
            }
        }

        foreach (IGeneralImprovement observer in existingList) {
            removeObserver(observer);
        }
    }

    public interface IUnitImprovement : IMonoBehaviour {
        void OnUnitSelected(EntityData unitSelected);
        void OnUnitLeveledUp(EntityData unitLeveledUp);
    }

    public interface IGeneralImprovement : IMonoBehaviour {
        void OnImprovementSelected(GeneralImprovementType improvementSelected);
        void OnImprovementLeveledUp(GeneralImprovementType improvementLeveledUp);
    }
}
