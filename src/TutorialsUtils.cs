/*
 * Sets the named layer on a transform and every descendant, depth first.
 */
using UnityEngine;

public static class TutorialsUtils 
{
	public static void ChangeLayersRecursively(Transform trans, string name) 
	{
		trans.gameObject.layer = LayerMask.NameToLayer(name);
		foreach (Transform trns in trans)
		{
			ChangeLayersRecursively(trns, name);
		}
	}
}
