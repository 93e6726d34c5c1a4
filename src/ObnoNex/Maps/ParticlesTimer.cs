/*
 * Gathers every ParticleSystemTiming on this object and its children, starts their emission
 * schedules in Start and cancels them in OnDestroy.
 */
using UnityEngine;

namespace ObnoNex.Maps
{
    public class ParticlesTimer : MonoBehaviour
    {
        
        [Space(5)]
        [Header("Particle Systems on scene")]
        ParticleSystemTiming[] particlesTiming;

        void Reset()
        {
            particlesTiming = GetComponentsInChildren<ParticleSystemTiming>();
        }

        void OnDestroy()
        {
            CancelEmissions();
        }

        void Start()
        {
            // Collects the components at runtime when the array is still null, so Start works
            // without an editor Reset.
            if (particlesTiming == null)
            {
                Reset();
            }
            ProgramEmissions();
        }

        void ProgramEmissions()
        {
            foreach (ParticleSystemTiming item in particlesTiming)
            {
                // Skips entries destroyed since collection, which Unity compares equal to null.
                if (item != null)
                {
                    item.ProgramEmit();
                }
            }
        }

        void CancelEmissions()
        {
            if (particlesTiming != null)
            {
                foreach (ParticleSystemTiming item in particlesTiming)
                {
                    if (item != null)
                    {
                        item.CancelEmit();
                    }
                }
            }
        }

    }
}
