using UnityEngine;

/// <summary>
/// Base of the components that hold the audio event names of an object (a tile, the board, the game UI) and send
/// them through AudioEventsBroadcaster.
/// </summary>
public abstract class AbstractAudioLibrary : MonoBehaviour
{
	protected virtual void Awake()
	{
	}

	/// <summary>
	/// Reports a call that had no audio event to send, naming the library, its object and the method.
	/// </summary>
	protected void LogError(string method)
	{
		Debug.LogError("[" + GetType().Name + "] " + gameObject.name + " - " + method + ": no audio event set");
	}
}
