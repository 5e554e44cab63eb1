using PathologicalGames;
using UnityEngine;

/// <summary>
/// Named pools over PoolManager.Pools, each holding instances per prefab name; a free instance is
/// an inactive one.
/// </summary>
public class TTPoolManager
{
    /// <summary>Creates the pool if needed and, once per prefab name, preloads instances up to a limit.</summary>
    public static void InitPoolPreload(string poolName, Transform prefab, int preload, int limit)
    {
        SpawnPool pool;
        if (!PoolManager.Pools.TryGetValue(poolName, out pool)) pool = PoolManager.Pools.Create(poolName);
        if (pool.prefabPools.ContainsKey(prefab.name)) return;
        pool.CreatePrefabPool(new PrefabPool(prefab) { preloadAmount = preload, limitInstances = true, limitAmount = limit });
    }

    /// <summary>A free instance of the named prefab, activated, or null when none is free under the limit.</summary>
    public static Transform GetObjectFrom(string poolName, string name)
    {
        SpawnPool pool;
        return PoolManager.Pools.TryGetValue(poolName, out pool) ? pool.Spawn(name) : null;
    }
}
