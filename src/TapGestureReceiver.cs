using UnityEngine;

public class TapGestureReceiver : MonoBehaviour
{
	public TapRecognizer tapRecognizer;
	public Collider colliderToApply;
	public UnityEngine.Events.UnityEvent OnTap;

	void Awake()
	{
		if(tapRecognizer == null) 
			tapRecognizer = GetComponent<TapRecognizer>();

		if(colliderToApply == null)
			colliderToApply = GetComponent<Collider>();

		if(tapRecognizer != null)
			tapRecognizer.OnGesture += HandleOnGesture;
	}

	/// <summary>
	/// Fires OnTap only when the tap position lies inside the collider's world bounds; without a
	/// collider taps are ignored.
	/// </summary>
	void HandleOnGesture(TapGesture gesture)
	{
		if(gesture.StartSelection != null)
			Debug.Log("-----: " + gesture.StartSelection.name);

		if(colliderToApply != null)
		{
			if (colliderToApply.bounds.Contains(gesture.Position))
			{
				OnTap.Invoke();
			}
		}
	}

	void OnTriggerEnter(Collider other) 
    {
		Debug.Log ("-----OnTriggerEnter");
    }

	void OnMouseDown()
	{
		Debug.Log ("-----OnMouseDown");
	}

	void OnCollisionEnter(Collision collision) 
    {
		Debug.Log ("-----OnCollisionEnter");
    }
}
