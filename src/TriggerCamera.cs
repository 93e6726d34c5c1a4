/*
 * When one of a list of transforms enters this trigger, plays the paired animation and a numbered
 * audio event, then switches off the entering collider so it fires once. animators and triggers
 * are matched by index, so Awake rejects arrays of different length.
 */
using UnityEngine;

public class TriggerCamera : MonoBehaviour
{
    public Animator[] animators;
    public Transform[] triggers;

    void Awake()
    {
        if (animators.Length != triggers.Length)
        {
            throw new System.ArgumentOutOfRangeException("The two arrays must have the same length");
        }
    }
    void OnTriggerEnter(Collider other)
    {
        for (int i = 0; i < triggers.Length; i++)
        {
            // Only the first matching index is used; a match at index 2 fires animators[2] and the
            // event "JakkuMap_TriggerClip2".
            if (triggers[i].transform == other.transform)
            {
                //Play Animation
                animators[i].SetTrigger("Start");
				// Play sound
				AudioEventsBroadcaster.SendAudioEvent("JakkuMap_TriggerClip" + i.ToString(), MasterSoundManager.EventOption.PLAY);

                //Disable collider
                other.enabled = false;
                return;
            }
        }
    }
}
