/*
 * Provides a singleton, made on first use and kept across scene loads, that holds named queues of
 * inactive clones of one prefab per pool. getObject hands out a queued instance or a fresh clone,
 * still inactive. returnObject deactivates an instance, reparents it under the pool and queues it
 * again, so callers activate what they get, as PoolingParticle.Initialize does.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IPoolUser
{
    void InitializePool();
}

public interface IPoolObject
{
}

public class GeneralPool : MonoBehaviour
{
    private static GeneralPool instance;

    private Dictionary<string, Queue<Component>> pools = new Dictionary<string, Queue<Component>>();
    private Dictionary<string, Component> prefabs = new Dictionary<string, Component>();

    public static GeneralPool Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("GeneralPool").AddComponent<GeneralPool>();
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    public void createPool<T>(string poolName, T prefab, int amount) where T : Component
    {
        // Recreating an existing name replaces its queue and prefab; instances in the old queue
        // stay as children but are no longer handed out.
        pools[poolName] = new Queue<Component>();
        prefabs[poolName] = prefab;
        for (int i = 0; i < amount; i++)
        {
            pools[poolName].Enqueue(createObject(poolName));
        }
    }

    public void createPoolIfDoesntExist<T>(string poolName, T prefab, int amount) where T : Component
    {
        if (!pools.ContainsKey(poolName))
        {
            createPool<T>(poolName, prefab, amount);
        }
    }

    public T getObject<T>(string poolName) where T : Component
    {
        // An unknown pool name throws KeyNotFoundException.
        Queue<Component> pool = pools[poolName];
        while (pool.Count > 0)
        {
            Component pooled = pool.Dequeue();
            // Destroyed instances compare equal to null in Unity and are skipped; an empty queue
            // ends in a new clone, so the pool grows as needed.
            if (pooled != null)
            {
                return (T)pooled;
            }
        }
        return (T)createObject(poolName);
    }

    public void returnObject<T>(string poolName, T obj) where T : Component
    {
        obj.gameObject.SetActive(false);
        obj.transform.SetParent(transform);
        pools[poolName].Enqueue(obj);
    }

    private Component createObject(string poolName)
    {
        Component created = Instantiate(prefabs[poolName], transform);
        created.name = poolName;
        created.gameObject.SetActive(false);
        return created;
    }
}
