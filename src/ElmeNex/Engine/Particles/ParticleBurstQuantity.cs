/*
 * Stores a per-object burst count as a public integer on a component.
 */
using UnityEngine;

namespace ElmeNex.Engine.Particles
{
    public class ParticleBurstQuantity : MonoBehaviour
    {
        public int burstQuantity;
    }
}
