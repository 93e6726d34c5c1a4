/*
 * Each frame, copies the registered AudioListenerForFabric's position onto this object; with none
 * registered it stays put.
 */
using UnityEngine;

public class MoveToFabricAudioListenerPosition : MonoBehaviour
{
	#region Members

	public AudioListenerForFabric fabricAudioListener;

	#endregion



	#region Unity Functions


	private void Update()
	{
		if (fabricAudioListener != null)
		{
			// Vector3.Equals compares exactly, so any difference triggers the copy.
			if (!transform.position.Equals(fabricAudioListener.transform.position))
			{
				transform.position = fabricAudioListener.transform.position;
			}
		}
	}

	#endregion
}
