// Stand-in for the ObjectPoolManager script: pools of instantiated copies per prefab, deactivated on Unspawn and reused.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Copies live under a root object "ObjectPool" of the current scene. A new copy is made active
/// (Awake, OnEnable), then parked inactive; Spawn activates it again. New(prefab, n) pre-warms n
/// copies and makes n the limit of SpawnLimited, which reuses the oldest spawned copy when all
/// n are out. Spawn grows the pool as needed.
/// </summary>
public static class ObjectPoolManager
{
    private class Pool
    {
        public GameObject prefab;
        public int limit;
        public readonly List<GameObject> free = new List<GameObject>();
        public readonly List<GameObject> used = new List<GameObject>();
    }

    private static readonly Dictionary<GameObject, Pool> _pools = new Dictionary<GameObject, Pool>(ReferenceEqualityComparer.Instance);
    private static readonly Dictionary<GameObject, Pool> _owners = new Dictionary<GameObject, Pool>(ReferenceEqualityComparer.Instance);
    private static GameObject _root;

    public static void Init()
    {
        Root();
        Purge();
    }

    public static void New(Transform prefab, int count)
    {
        if (prefab != null)
        {
            New(prefab.gameObject, count);
        }
    }

    public static void New(GameObject prefab, int count)
    {
        if (prefab == null)
        {
            return;
        }
        Pool pool = GetPool(prefab);
        if (count > pool.limit)
        {
            pool.limit = count;
        }
        while (pool.free.Count + pool.used.Count < count)
        {
            pool.free.Add(Create(pool));
        }
    }

    public static GameObject Spawn(Transform prefab)
    {
        return prefab == null ? null : Spawn(prefab.gameObject, prefab.position, prefab.rotation);
    }

    public static GameObject Spawn(Transform prefab, Vector3 position, Quaternion rotation)
    {
        return prefab == null ? null : Spawn(prefab.gameObject, position, rotation);
    }

    public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        return Take(prefab, position, rotation, false);
    }

    public static GameObject SpawnLimited(Transform prefab, Vector3 position, Quaternion rotation)
    {
        return prefab == null ? null : SpawnLimited(prefab.gameObject, position, rotation);
    }

    public static GameObject SpawnLimited(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        return Take(prefab, position, rotation, true);
    }

    public static void Unspawn(Transform instance)
    {
        if (instance != null)
        {
            Unspawn(instance.gameObject);
        }
    }

    /// <summary>A copy goes back to its pool; an object no pool made is only deactivated.</summary>
    public static void Unspawn(GameObject instance)
    {
        if (instance == null)
        {
            return;
        }
        Pool pool;
        if (!_owners.TryGetValue(instance, out pool))
        {
            instance.SetActive(false);
            return;
        }
        pool.used.Remove(instance);
        if (!pool.free.Contains(instance))
        {
            pool.free.Add(instance);
        }
        instance.SetActive(false);
        instance.transform.parent = Root().transform;
    }

    /// <summary>Destroys every copy and forgets all pools.</summary>
    public static void ClearAll()
    {
        foreach (GameObject instance in _owners.Keys)
        {
            if (instance != null)
            {
                Object.Destroy(instance);
            }
        }
        _owners.Clear();
        _pools.Clear();
        if (_root != null)
        {
            Object.Destroy(_root);
        }
        _root = null;
    }

    private static GameObject Take(GameObject prefab, Vector3 position, Quaternion rotation, bool limited)
    {
        if (prefab == null)
        {
            return null;
        }
        Pool pool = GetPool(prefab);
        Purge(pool);
        GameObject instance;
        if (pool.free.Count > 0)
        {
            instance = pool.free[0];
            pool.free.RemoveAt(0);
        }
        else if (limited && pool.limit > 0 && pool.used.Count >= pool.limit)
        {
            instance = pool.used[0];
            pool.used.RemoveAt(0);
            instance.SetActive(false);
            instance.transform.parent = Root().transform;
        }
        else
        {
            instance = Create(pool);
        }
        pool.used.Add(instance);
        instance.transform.position = position;
        instance.transform.rotation = rotation;
        instance.SetActive(true);
        return instance;
    }

    private static GameObject Create(Pool pool)
    {
        GameObject instance = Object.Instantiate(pool.prefab);
        instance.transform.parent = Root().transform;
        instance.SetActive(false);
        _owners[instance] = pool;
        return instance;
    }

    private static Pool GetPool(GameObject prefab)
    {
        Pool pool;
        if (!_pools.TryGetValue(prefab, out pool))
        {
            pool = new Pool();
            pool.prefab = prefab;
            _pools[prefab] = pool;
        }
        return pool;
    }

    private static GameObject Root()
    {
        if (_root == null)
        {
            _root = new GameObject("ObjectPool");
        }
        return _root;
    }

    /// <summary>Drops copies destroyed with their scene or parent.</summary>
    private static void Purge()
    {
        foreach (Pool pool in _pools.Values)
        {
            Purge(pool);
        }
        List<GameObject> dead = new List<GameObject>();
        foreach (GameObject instance in _owners.Keys)
        {
            if (instance == null)
            {
                dead.Add(instance);
            }
        }
        foreach (GameObject instance in dead)
        {
            _owners.Remove(instance);
        }
    }

    private static void Purge(Pool pool)
    {
        pool.free.RemoveAll(go => go == null);
        pool.used.RemoveAll(go => go == null);
    }
}
