/*
 * Pools clones per prefab: Spawn reuses a released clone of the same prefab or instantiates one,
 * Release deactivates a clone for reuse, ClearAll forgets every pool.
 */
using System.Collections.Generic;
using MonsterLove.Collections;
using UnityEngine;

public static class PoolManager
{
    /// <summary>
    /// Keyed by prefab; each container holds one clone and whether it is in use.
    /// </summary>
    private static Dictionary<GameObject, List<ObjectPoolContainer<GameObject>>> _pools = new Dictionary<GameObject, List<ObjectPoolContainer<GameObject>>>();

    public static GameObject SpawnObject(GameObject p_prefab)
    {
        // Uses the prefab's own position and rotation.
        return SpawnObject(p_prefab, p_prefab.transform.position, p_prefab.transform.rotation);
    }

    public static GameObject SpawnObject(GameObject p_prefab, Vector3 p_position, Quaternion p_rotation)
    {
        if (!_pools.TryGetValue(p_prefab, out List<ObjectPoolContainer<GameObject>> l_pool))
        {
            l_pool = _pools[p_prefab] = new List<ObjectPoolContainer<GameObject>>();
        }
        // Drops containers whose clone was destroyed, so Find never returns a dead item.
        l_pool.RemoveAll(c => c.Item == null);
        ObjectPoolContainer<GameObject> l_container = l_pool.Find(c => !c.Used);
        if (l_container == null)
        {
            l_container = new ObjectPoolContainer<GameObject>();
            // A new clone gets its pose at instantiation, while reused ones are moved and
            // reactivated below.
            l_container.Item = Object.Instantiate(p_prefab, p_position, p_rotation);
            l_pool.Add(l_container);
        }
        else
        {
            l_container.Item.transform.position = p_position;
            l_container.Item.transform.rotation = p_rotation;
            l_container.Item.SetActive(true);
        }
        // Marks the container used, so later spawns skip it until ReleaseObject.
        l_container.Consume();
        return l_container.Item;
    }

    public static void ReleaseObject(GameObject p_clone)
    {
        // The clone is deactivated even if no pool holds it; such a clone is only hidden.
        p_clone.SetActive(false);
        foreach (List<ObjectPoolContainer<GameObject>> l_pool in _pools.Values)
        {
            // Searches every pool, since nothing on the clone records its prefab.
            l_pool.Find(c => c.Item == p_clone)?.Release();
        }
    }

    public static void ClearAll()
    {
        // Forgets the containers without destroying clones; live clones stay in the scene and are
        // never reused.
        _pools.Clear();
    }
}
