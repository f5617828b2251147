// Stand-in for SimplePool, an outside pooling script: despawned objects are deactivated and handed
// out again by Spawn; objects destroyed meanwhile are skipped.
using System.Collections.Generic;
using UnityEngine;

public static class SimplePool
{
    static readonly Dictionary<GameObject, Stack<GameObject>> pools = new Dictionary<GameObject, Stack<GameObject>>();
    static readonly Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();

    public static void Preload(GameObject prefab, int quantity)
    {
        List<GameObject> spawned = new List<GameObject>();
        for (int i = 0; i < quantity; i++)
        {
            spawned.Add(Spawn(prefab, Vector3.zero, Quaternion.identity));
        }
        foreach (GameObject obj in spawned)
        {
            Despawn(obj);
        }
    }

    public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        if (!pools.TryGetValue(prefab, out Stack<GameObject> pool))
        {
            pool = pools[prefab] = new Stack<GameObject>();
        }
        while (pool.Count > 0)
        {
            GameObject obj = pool.Pop();
            if (obj != null)
            {
                obj.transform.position = position;
                obj.transform.rotation = rotation;
                obj.SetActive(true);
                return obj;
            }
            prefabOf.Remove(obj);
        }
        GameObject created = Object.Instantiate(prefab, position, rotation);
        prefabOf[created] = prefab;
        return created;
    }

    public static void Despawn(GameObject obj)
    {
        if (prefabOf.TryGetValue(obj, out GameObject prefab))
        {
            obj.SetActive(false);
            pools[prefab].Push(obj);
        }
        else
        {
            Object.Destroy(obj);
        }
    }
}
