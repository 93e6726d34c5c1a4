// Stand-in for Camera Path 3 (CameraPath, CameraPathAnimator, CameraPathPoint): a path through points, and an
// animator that places its animation object at a fraction of the path's length.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A path through its points (local to the path's transform), straight between them.</summary>
public class CameraPath : MonoBehaviour
{
    public Vector3[] points = new Vector3[0];

    /// <summary>The world length of the path.</summary>
    public float pathLength
    {
        get
        {
            float length = 0f;
            for (int i = 1; i < points.Length; i++) length += (transform.TransformPoint(points[i]) - transform.TransformPoint(points[i - 1])).magnitude;
            return length;
        }
    }

    /// <summary>The world point at a fraction (0..1) of the path's length.</summary>
    internal Vector3 GetPathPosition(float percentage)
    {
        if (points.Length == 0) return transform.position;
        float remaining = Mathf.Clamp01(percentage) * pathLength;
        for (int i = 1; i < points.Length; i++)
        {
            Vector3 a = transform.TransformPoint(points[i - 1]), b = transform.TransformPoint(points[i]);
            float segment = (b - a).magnitude;
            if (remaining <= segment && segment > 0f) return Vector3.Lerp(a, b, remaining / segment);
            remaining -= segment;
        }
        return transform.TransformPoint(points[points.Length - 1]);
    }
}

/// <summary>Moves the animation object along the camera path.</summary>
public class CameraPathAnimator : MonoBehaviour
{
    public CameraPath cameraPath;
    public Transform animationObject;

    [System.NonSerialized]
    float m_Percentage;

    /// <summary>The fraction of the path where the animation stands.</summary>
    public float currentTime
    {
        get { return m_Percentage; }
    }

    void Awake()
    {
        if (cameraPath == null) cameraPath = GetComponent<CameraPath>();
    }

    /// <summary>Puts the animation object at a fraction (0..1) of the path.</summary>
    public void Seek(float value)
    {
        m_Percentage = Mathf.Clamp01(value);
        if (animationObject != null && cameraPath != null) animationObject.position = cameraPath.GetPathPosition(m_Percentage);
    }
}

/// <summary>A point placed on a camera path (the base of the path's event points).</summary>
public class CameraPathPoint : MonoBehaviour
{
}
