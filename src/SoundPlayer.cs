/*
 * Holds a beep AudioClip and offers a PlaySound method whose body is empty.
 */
using UnityEngine;

public class SoundPlayer : MonoBehaviour
{
	public AudioClip beepSound;

	public void PlaySound()
	{

	}
}
