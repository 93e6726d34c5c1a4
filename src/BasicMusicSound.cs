/*
 * Exposes a music clip in the Inspector; Start does nothing with it.
 */
using UnityEngine;

public class BasicMusicSound : MonoBehaviour
{
    [Header("Reference Objects")]
    public AudioClip musicClip;
    
	void Start()
    {
       
    }
}
