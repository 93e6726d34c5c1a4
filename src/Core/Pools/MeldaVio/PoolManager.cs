using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

namespace Core.Pools.MeldaVio
{
    /// <summary>
    /// Keeps one pool of instances per registered prefab, so objects shown again and again (floating labels)
    /// are reused instead of instantiated each time.
    /// </summary>
    public class PoolManager : Singleton<PoolManager>
    {
        private readonly Dictionary<GameObject, Pool> pools = new Dictionary<GameObject, Pool>();

        /// <summary>
        /// Creates the prefab's pool; registering a prefab again returns the pool it already has.
        /// </summary>
        public Pool Register(GameObject prefab)
        {
            Pool pool;
            if (!pools.TryGetValue(prefab, out pool))
            {
                pool = new Pool(prefab, transform);
                pools.Add(prefab, pool);
            }
            return pool;
        }

        /// <summary>
        /// The prefab's pool; a prefab not registered yet is registered now.
        /// </summary>
        public Pool GetPool(GameObject prefab)
        {
            return Register(prefab);
        }
    }

    /// <summary>
    /// The instances of one prefab. An inactive instance is free: GetElement hands it out again, and
    /// deactivating an instance gives it back.
    /// </summary>
    public class Pool
    {
        public GameObject prefab;
        private readonly Transform root;
        private readonly List<GameObject> elements = new List<GameObject>();

        public Pool(GameObject prefab, Transform root)
        {
            this.prefab = prefab;
            this.root = root;
        }

        public int Count
        {
            get { return elements.Count; }
        }

        /// <summary>
        /// A free instance, or a new one when all are in use. The caller shows it (activates it).
        /// </summary>
        public Transform GetElement()
        {
            elements.RemoveAll(element => element == null);
            for (int i = 0; i < elements.Count; i++)
            {
                if (!elements[i].activeSelf)
                {
                    return elements[i].transform;
                }
            }

            GameObject created = Object.Instantiate(prefab, root) as GameObject;
            elements.Add(created);
            return created.transform;
        }
    }
}
