/*
 * Turns this object gradually toward a target given through InitComponent; until that call, Update
 * does nothing.
 */
using UnityEngine;

public class LookAtTransform : MonoBehaviour {

	Transform objectToLook;
	bool start = false;

	public void InitComponent(Transform objectToLook){
		start = true;
		this.objectToLook = objectToLook;
	}
	
	void Update () {
		if(!start)
			return;
		Quaternion rotation = Quaternion.LookRotation(objectToLook.position - this.transform.position);

		// Blending by 0.3 of each frame's time gives a slow ease toward the target that scales
		// with frame time.
		transform.rotation = Quaternion.Lerp(transform.rotation, rotation, Time.deltaTime* 0.3f );

	}
}
