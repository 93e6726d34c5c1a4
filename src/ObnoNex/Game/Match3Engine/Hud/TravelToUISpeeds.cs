using System;

/// <summary>
/// The timings, in seconds, of a tile copy flying to the UI: it pops out, travels, then scales down
/// into its place.
/// </summary>
[Serializable]
public class TravelToUISpeeds
{
	public float popOutAnimSpeed = 0.2f;
	public float travelToUiAnimSpeed = 0.6f;
	public float scaleAnimSpeed = 0.2f;
}
