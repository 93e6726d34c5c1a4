/*
 * Registers this component as the listener whose position MasterSoundManager's follower copies
 * while enabled, and unregisters it on disable.
 */
using UnityEngine;

public class AudioListenerForFabric : MonoBehaviour
{
	#region Unity Functions

	private void OnEnable()
	{
		if (ElmeNex.Core.Utils.Singleton<MasterSoundManager>.IsInstanceValid)
		{
			ElmeNex.Core.Utils.Singleton<MasterSoundManager>.Instance.moveToFabricAudioListenerPosition.fabricAudioListener = this;
		}
	}

	private void OnDisable()
	{
		if (ElmeNex.Core.Utils.Singleton<MasterSoundManager>.IsInstanceValid)
		{
			// Sets null without checking whether this was the registered listener.
			ElmeNex.Core.Utils.Singleton<MasterSoundManager>.Instance.moveToFabricAudioListenerPosition.fabricAudioListener = null;
		}
	}

	#endregion
}
