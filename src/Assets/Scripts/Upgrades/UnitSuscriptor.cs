/*
 * A lazily created single instance relays unit events to three observer lists: creation started,
 * creation finished and unit removed. Each post method calls every observer that is non-null and
 * reports exists(), collects the others and removes them only after the loop. addObserver does not
 * check for duplicates, so an observer added twice is called twice per event.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitSuscriptor {

    private static UnitSuscriptor instance;

    public static UnitSuscriptor Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new UnitSuscriptor();
            }
            return instance;
        }
    }


    private List<IUnitCreationStarted> startedObservers = new List<IUnitCreationStarted>();
    private List<IUnitCreationFinished> finishedObservers = new List<IUnitCreationFinished>();
    private List<IUnitRemoved> removedObservers = new List<IUnitRemoved>();

    /// <summary>
    /// Private so Instance is the only way to get the relay.
    /// </summary>
    private UnitSuscriptor()
    {
    }

    public void addObserver(IUnitCreationStarted observer)
    {
        startedObservers.Add(observer);
    }

    public void removeObserver(IUnitCreationStarted observer)
    {
        if (startedObservers.Contains(observer))
        {
            // Removes only the first occurrence of a duplicated observer.
            startedObservers.Remove(observer);
        }
    }

    /// <summary>
    /// Observers must not add or remove listeners of the same kind from inside the callback, since
    /// the list is being enumerated and would throw.
    /// </summary>
    public void postNotification(UnitCreation unitStarted)
    {
        List<IUnitCreationStarted> observersToRemove = new List<IUnitCreationStarted>();
        foreach (IUnitCreationStarted observer in startedObservers)
        {
            if (observer != null && observer.exists())
            {
                observer.OnUnitCreationStarted(unitStarted);
            }
            else
            {
                observersToRemove.Add(observer);
            }
        }

        // Pruning happens after the loop, because removing inside the foreach would invalidate the
        // enumerator.
        foreach (IUnitCreationStarted observer in observersToRemove)
        {
            removeObserver(observer);
        }
    }


    public void addObserver(IUnitCreationFinished observer)
    {
        finishedObservers.Add(observer);
    }

    public void removeObserver(IUnitCreationFinished observer)
    {
        if (finishedObservers.Contains(observer))
        {
            finishedObservers.Remove(observer);
        }
    }

    /// <summary>
    /// amount defaults to 1, so callers that finish a single unit can pass just the entity.
    /// </summary>
    public void postNotification(EntityData entityData, int amount = 1)
    {
        List<IUnitCreationFinished> observersToRemove = new List<IUnitCreationFinished>();

        foreach (IUnitCreationFinished observer in finishedObservers)
        {
            if (observer != null && observer.exists())
            {
                observer.OnUnitCreationFinished(entityData, amount);
            }
            else
            {
                observersToRemove.Add(observer);
            }
        }

        foreach(IUnitCreationFinished observer in observersToRemove)
        {
            removeObserver(observer);
        }
    }

    
    public void addObserver(IUnitRemoved observer)
    {
        removedObservers.Add(observer);
    }

    public void removeObserver(IUnitRemoved observer)
    {
        if (removedObservers.Contains(observer))
        {
            removedObservers.Remove(observer);
        }
    }

    public void postNotificationRemoved(EntityData entityData)
    {
        List<IUnitRemoved> observersToRemove = new List<IUnitRemoved>();

        foreach (IUnitRemoved observer in removedObservers)
        {
            if (observer != null && observer.exists())
            {
                observer.OnUnitRemoved(entityData);
            }
            else
            {
                observersToRemove.Add(observer);
            }
        }

        foreach (IUnitRemoved observer in observersToRemove)
        {
            removeObserver(observer);
        }
    }

    /// <summary>
    /// Each listener type extends IMonoBehaviour; the post methods call its exists() to find
    /// listeners to drop.
    /// </summary>
    public interface IUnitCreationStarted : IMonoBehaviour
    {
        void OnUnitCreationStarted(UnitCreation unitStarted);
    }

    public interface IUnitCreationFinished : IMonoBehaviour
    {
        void OnUnitCreationFinished(EntityData entityData,int amount);
    }

    public interface IUnitRemoved : IMonoBehaviour
    {
        void OnUnitRemoved(EntityData entityData);
    }
}
