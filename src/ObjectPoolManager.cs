/*
 * Keeps, per prefab, a list of idle, inactive instances parented under this object, so they can be
 * reused instead of created and destroyed. CreatePool must run before any other call for a given
 * prefab, and it starts the pool with three instances. GetObjectFromPool hands out the first idle
 * instance and makes a new one when the list is empty. ReturnObjectToPool deactivates an instance
 * and puts it back under this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPoolManager : MonoBehaviour
{
    private Transform myTransform;
    /// <summary>
    /// Keyed by the prefab asset. Each list holds only idle instances, and nothing here tracks
    /// instances that have been handed out.
    /// </summary>
    private Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

    private void Awake()
    {
        myTransform = transform;
    }

    public void CreatePool(GameObject prefab)
    {
        if (pools.ContainsKey(prefab))
        {
            Log.Error("pool already exists: prefab {0}", prefab.name);
            return;
        }

        pools.Add(prefab, new List<GameObject>());

        AddObjectToPool(prefab);
        AddObjectToPool(prefab);
        AddObjectToPool(prefab);
    }

    public GameObject GetObjectFromPool(GameObject prefab)
    {
        GameObject pooledObject = null;
        if (!pools.ContainsKey(prefab))
        {
            Log.Error("pool not created: prefab {0}", prefab.name);
            return pooledObject;
        }




        List<GameObject> pool = pools[prefab];

        if (pool.Count == 0)
        {
            AddObjectToPool(prefab);
        }

        // The instance comes out inactive and still parented here, so the caller must place and
        // activate it.
        pooledObject = pool[0];
        pool.RemoveAt(0);

        return pooledObject;
    }

    public void ReturnObjectToPool(GameObject instance, GameObject prefab)
    {
        if (!pools.ContainsKey(prefab))
        {
            Log.Error("pool not created: prefab {0}", prefab.name);
            return;
        }

        instance.SetActive(false);
        // worldPositionStays is false, so the instance keeps its local transform values relative
        // to this object.
        instance.transform.SetParent(myTransform, false);

        pools[prefab].Add(instance);
    }

    private void AddObjectToPool(GameObject prefab)
    {
        if (!pools.ContainsKey(prefab))
        {
            Log.Error("pool not created: prefab {0}", prefab.name);
            return;
        }

        GameObject pooledObject = GameObject.Instantiate(prefab);
        pooledObject.name = prefab.name + "_clone";

        ReturnObjectToPool(pooledObject, prefab);
    }
}
