/*
 * Turns the object each frame to face the direction it moved since the previous frame, using
 * worldUp as the up vector.
 */
using UnityEngine;

public class LookAtTraslationDirection : MonoBehaviour
{
	protected Vector3 previousPosition;
	protected Vector3 direction;
	public Vector3 worldUp;

	private void Start()
	{
		previousPosition = transform.position;
	}

	private void Update()
	{
		// Movement since the last frame. Zero movement skips the LookAt.
		direction = transform.position - previousPosition;
		// The position is stored before normalizing, so the next frame measures from where the
		// object actually is.
		previousPosition = transform.position;
		direction.Normalize();

		if (direction != Vector3.zero)
		{
			transform.LookAt(transform.position + direction, worldUp);
		}
	}
}
