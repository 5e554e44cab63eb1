// Stand-in for the pool library's missing part (not its code): a SpawnPool of PrefabPools; a despawned instance is an inactive one.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        public readonly Dictionary<string, PrefabPool> prefabPools = new Dictionary<string, PrefabPool>();

        /// <summary>Adds the prefab pool under its prefab's name and preloads its instances.</summary>
        public void CreatePrefabPool(PrefabPool prefabPool)
        {
            prefabPools[prefabPool.prefab.name] = prefabPool;
            for (int i = prefabPool.instances.Count; i < prefabPool.preloadAmount; i++) prefabPool.NewInstance(transform);
        }

        /// <summary>An inactive instance of the named prefab, or a new one under the limit, activated; else null.</summary>
        public Transform Spawn(string prefabName)
        {
            PrefabPool pool;
            if (!prefabPools.TryGetValue(prefabName, out pool)) return null;
            pool.instances.RemoveAll(t => t == null);
            Transform inst = pool.instances.Find(t => !t.gameObject.activeSelf);
            if (inst == null)
            {
                if (pool.limitInstances && pool.instances.Count >= pool.limitAmount) return null;
                inst = pool.NewInstance(transform);
            }
            PoolManagerUtils.SetActive(inst.gameObject, true);
            return inst;
        }

        void OnDestroy()
        {
            SpawnPool mine;
            if (PoolManager.Pools.TryGetValue(poolName, out mine) && ReferenceEquals(mine, this)) PoolManager.Pools.Remove(poolName);
        }
    }

    public class PrefabPool
    {
        public Transform prefab;
        public int preloadAmount = 1;
        public bool limitInstances;
        public int limitAmount = 100;
        public readonly List<Transform> instances = new List<Transform>();

        public PrefabPool(Transform prefab) { this.prefab = prefab; }

        internal Transform NewInstance(Transform group)
        {
            Transform t = Object.Instantiate(prefab, group);
            t.name = prefab.name;
            PoolManagerUtils.SetActive(t.gameObject, false);
            instances.Add(t);
            return t;
        }
    }
}
