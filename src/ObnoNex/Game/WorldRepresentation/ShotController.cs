/*
 * Stops a shot's particles, including child systems, and removes the shot's GameObject one second
 * later so emitted particles can fade out first.
 */
namespace ObnoNex.Game.WorldRepresentation
{
    using System.Collections.Generic;
    using System.Collections;

    using UnityEngine;

    public class ShotController : MonoBehaviour
    {
        public ParticleSystem particle;

        private void Reset( )
        {
            particle = GetComponentInChildren<ParticleSystem>( );
        }

        public void Destroy( )
        {
            if (particle)
            {
                particle.Stop(true);
            }

            StartCoroutine(DelayedDestroy());
        }

        protected IEnumerator DelayedDestroy()
        {
            yield return new WaitForSeconds(1f);

            // Resolves to Object.Destroy(Object), not this class's parameterless Destroy.
            Destroy(gameObject);
        }
    }
}
