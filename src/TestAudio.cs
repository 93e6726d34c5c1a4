/*
 * MonoBehaviour holding a key code and a music clip, with an empty Update.
 */
using UnityEngine;

public class TestAudio : MonoBehaviour
{
	public KeyCode activateOnKeyCode;

	public AudioClip music;

	void Update()
	{
	}
}
