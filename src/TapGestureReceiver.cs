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
	/// Fires OnTap only when a ray from the main camera through the tap position hits the collider;
	/// without a collider taps are ignored.
	/// </summary>
	void HandleOnGesture(TapGesture gesture)
	{
		if(gesture.StartSelection != null)
			Debug.Log("-----: " + gesture.StartSelection.name);

		if(colliderToApply != null)
		{
			Camera cam = Camera.main;
			RaycastHit hit;
			if (cam != null && colliderToApply.Raycast(cam.ScreenPointToRay(gesture.Position), out hit, Mathf.Infinity))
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
