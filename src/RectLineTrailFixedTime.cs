using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// This class moves the source to the target in a LERP based on the need of a fixed target.
/// </summary>

public class RectLineTrailFixedTime : AbstractTrail
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public RectLineTrailFixedTime() : base()
    {
    }

    /// <summary>
    /// Moves the trailer.
    /// </summary>
    public override IEnumerator MoveTrail(Transform origin, Transform destination, float t, params object[] parameters)
    {
        float time = 0f;
        // Converts the duration into a per-second step on the 0..1 lerp factor; for t = 0.5, time
        // advances by 2 per second and the move takes half a second.
        float durationOffset = 1 / t;

        Vector3 startPos = origin.position;
        // If the destination is already null on the first frame, the trail lerps toward the world
        // origin.
        Vector3 lastDestinationPos = Vector3.zero;

        // Stops once the factor passes 1 or the origin is destroyed, so the last frame may land
        // slightly short of the target.
        while (time <= 1f && origin != null)
        {
            if (destination != null)
            {
                lastDestinationPos = destination.position; // we need to do this cause the destination could be moving.
            }

            origin.position = Vector3.Lerp(startPos, lastDestinationPos, time);
            time += Time.deltaTime * durationOffset;
            yield return null;
        }
    }
}
