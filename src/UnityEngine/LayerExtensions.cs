/*
 * Extension that sets the layer of a GameObject and, by recursing through each child transform, of
 * its whole hierarchy.
 */
using UnityEngine;

namespace UnityEngine{
	public static class LayerExtensions {

		public static void SetLayerRecursively(this GameObject gameObject, int layer) {
			gameObject.layer = layer;
			foreach(Transform child in gameObject.transform) {
				SetLayerRecursively(child.gameObject, layer);
			}
		}
	}
}
