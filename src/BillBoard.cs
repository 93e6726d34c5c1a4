/*
 * Turns this object toward cameraTransform after each frame's updates, keeping worldUp, Vector3.up
 * on Reset, as up.
 */
using UnityEngine;
public class BillBoard : MonoBehaviour 
{
	public Transform    cameraTransform;
	public Vector3      worldUp;

	void Reset()
	{
		this.worldUp = Vector3.up;
	}

	void LateUpdate()
	{
        this.transform.LookAt(this.cameraTransform.position, this.worldUp);
	}
}
