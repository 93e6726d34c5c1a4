using UnityEngine;

/// <summary>
/// Subclass of CameraPathPoint which adds tilt information.
/// </summary>
public class CameraPathTilt : CameraPathPoint
{
	/// <summary>
	/// Tilt (roll) in degrees.
	/// </summary>
	public float tilt = 60;
}
