/*
 * Hands Play to RenneZoUtils.Instance, through Invoke with firstEmission when emitOnce is set and
 * through InvokeRepeating with firstEmission and emissionRate otherwise, and CancelEmit withdraws
 * it; Play starts the particle system and sends the 3D audio event named by windAudioEvents.
 */
using UnityEngine;

namespace ObnoNex.Maps
{
    public class ParticleSystemTiming : MonoBehaviour {

        [Header("Particle System timing info")]
        public ParticleSystem particle;

        public float firstEmission;
        public float emissionRate;
	    public bool emitOnce;

        public string windAudioEvents;

	    void Reset()
        {
		    particle = GetComponent<ParticleSystem>();
	    }
	
	    public void ProgramEmit()
        {
		    if (emitOnce)
            {
                ObnoNex.Utils.RenneZoUtils.Instance.Invoke(this, Play, firstEmission);
            }
		    else
            {
                ObnoNex.Utils.RenneZoUtils.Instance.InvokeRepeating(this, Play, firstEmission, emissionRate);
            }
            
	    }

        public void CancelEmit()
        {
            // this != null uses Unity's destroyed-object check, so a destroyed component skips the
            // call.
            if (ObnoNex.Utils.RenneZoUtils.IsInstanceValid && this != null)
            {
                ObnoNex.Utils.RenneZoUtils.Instance.CancelInvoke(this, Play);
            }

        }
	
	    void Play()
        {
		    if (particle != null)
            {
                // Play(true) also starts child systems; the audio event below is sent even when
                // particle is unset.
                particle.Play(true);
            }
            AudioEventsBroadcaster.Send3DAudioEvent(windAudioEvents, this.gameObject, MasterSoundManager.EventOption.PLAY);
	    }
    }
}
