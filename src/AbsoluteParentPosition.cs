using UnityEngine;

/// <summary>
/// Follows the target's world position plus offset every frame without being its child, so the
/// target's rotation and scale do not carry over.
/// </summary>
public class AbsoluteParentPosition : MonoBehaviour
{
    public Transform parent;
    public Vector3 offset;
	// Update is called once per frame
	void Update ()
    {
        if (parent != null)
        {
            transform.position = parent.transform.position + offset;
        }	
	}
}
