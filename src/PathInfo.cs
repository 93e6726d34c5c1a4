using UnityEngine;

/// <summary>
/// On the camera path prefab of a map (with its CameraPathAnimator). The droid bay instantiates it to know
/// where its camera travel ends; the map then takes it over and its camera starts at distance along the
/// path.
/// </summary>
public class PathInfo : MonoBehaviour
{
    /// <summary>
    /// Distance along the camera path where the map camera starts. The droid bay overwrites it when the
    /// map must open at a given node.
    /// </summary>
    public float distance;

    /// <summary>
    /// Where the camera stands (and how it is turned) at distance along the path: the first view of the map.
    /// The animator is only probed; the object it animates does not move.
    /// </summary>
    public Vector3 GetFirstPointPositionOnPath(out Quaternion rotation)
    {
        CameraPathAnimator pathAnimator = GetComponentInChildren<CameraPathAnimator>();
        Transform animated = pathAnimator.animationObject;
        Transform probe = new GameObject("PathProbe").transform;

        pathAnimator.animationObject = probe;
        float pathLength = pathAnimator.cameraPath.pathLength;
        pathAnimator.Seek(pathLength > 0f ? Mathf.Clamp01(distance / pathLength) : 0f);
        Vector3 position = probe.position;
        rotation = probe.rotation;

        pathAnimator.animationObject = animated;
        DestroyImmediate(probe.gameObject);
        return position;
    }
}
