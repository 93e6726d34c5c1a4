/*
 * Searches a GameObject and all its descendants, inactive ones included, for the first object
 * whose name matches exactly. Returns null if nothing matches.
 */
using UnityEngine;

public static class WindowManagerHelper
{
    public static GameObject FindInHierarchy(GameObject gameObject, string name)
    {
        // The result includes the root's own Transform, so the root itself can be returned.
        Transform[] list = gameObject.transform.GetComponentsInChildren<Transform>(true);

        foreach (Transform element in list)
        {
            if (element.gameObject.name == name)
            {
                return element.gameObject;
            }
        }

        return null;
    }
}
