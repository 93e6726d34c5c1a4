using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;

namespace ElmeNex.Engine.Particles
{
    /// <summary>
    /// Plays one-shot particle prefabs at a position without instantiating them each time: every
    /// prefab gets one instance, cached under this manager on first use (or beforehand with
    /// CacheParticleSystem), which is moved and replayed. A prefab carrying ParticleBurstQuantity can
    /// be played as a burst of that many particles.
    /// </summary>
    public class ParticleSystemManager : Singleton<ParticleSystemManager>
    {
        readonly Dictionary<GameObject, GameObject> cachedInstances = new Dictionary<GameObject, GameObject>();

        /// <summary>
        /// Makes the prefab's instance now, so the first play costs nothing; a persistent one
        /// outlives scene changes.
        /// </summary>
        public void CacheParticleSystem(GameObject prefab, bool persistent)
        {
            if (prefab == null || cachedInstances.ContainsKey(prefab) && cachedInstances[prefab] != null)
                return;

            GameObject instance = Instantiate(prefab, persistent ? null : transform);
            instance.name = prefab.name;
            if (persistent)
                DontDestroyOnLoad(instance);

            ParticleSystem system = instance.GetComponentInChildren<ParticleSystem>();
            if (system != null)
                system.Stop(true);
            cachedInstances[prefab] = instance;
        }

        /// <summary>
        /// Plays the prefab's cached instance at position, restarting it if it is still playing.
        /// asBurst emits the prefab's ParticleBurstQuantity at once instead.
        /// </summary>
        public void Play(GameObject prefab, Vector3 position, bool asBurst)
        {
            CacheParticleSystem(prefab, false);

            GameObject instance;
            if (prefab == null || !cachedInstances.TryGetValue(prefab, out instance) || instance == null)
                return;
            ParticleSystem system = instance.GetComponentInChildren<ParticleSystem>();
            if (system == null)
                return;

            instance.transform.position = position;
            system.Clear(true);

            ParticleBurstQuantity burst = instance.GetComponentInChildren<ParticleBurstQuantity>();
            if (asBurst && burst != null)
                system.Emit(burst.burstQuantity);
            else
                system.Play(true);
        }
    }
}
