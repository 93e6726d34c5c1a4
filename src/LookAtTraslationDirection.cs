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
		// Movement since Start, not since the last frame, because previousPosition is never
		// updated. Zero movement skips the LookAt.
		direction = transform.position - previousPosition;
		direction.Normalize();

		if (direction != Vector3.zero)
		{
			transform.LookAt(transform.position + direction, worldUp);
		}
	}
}
