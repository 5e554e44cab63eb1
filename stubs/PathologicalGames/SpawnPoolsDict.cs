// Stand-in for the pool library's missing part (not its code): the registry of SpawnPools by name.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPoolsDict : Dictionary<string, SpawnPool>
    {
        /// <summary>Makes a pool on its own GameObject, which belongs to the scene like the objects it holds.</summary>
        public SpawnPool Create(string poolName)
        {
            GameObject go = new GameObject(poolName + "Pool");
            SpawnPool pool = go.AddComponent<SpawnPool>();
            pool.poolName = poolName;
            this[poolName] = pool;
            return pool;
        }
    }
}
