/*
 * LaunchParticleSand plays the assigned particle through the ParticleSystemManager singleton at
 * this object's world position plus localPosition.
 */
using UnityEngine;
using ElmeNex.Core.Utils;

namespace ObnoNex.Game.WorldRepresentation.Characters
{
    public class NightWatcherController : MonoBehaviour
    {
        [Header("Particle Launch Parameters")]        
        public GameObject particle;
        public Vector3 localPosition;


    	public void LaunchParticleSand()
        {
            Singleton<ElmeNex.Engine.Particles.ParticleSystemManager>.Instance.Play(particle, this.transform.position + localPosition, true);
        }
    }
}
