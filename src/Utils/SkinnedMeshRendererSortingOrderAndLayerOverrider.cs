/*
 * On Awake, copies the sorting layer name and sorting order set in the inspector onto the
 * SkinnedMeshRenderer on this same object; changes made to the fields afterwards are not applied.
 */
using UnityEngine;

namespace Utils
{
	public class SkinnedMeshRendererSortingOrderAndLayerOverrider : MonoBehaviour {

	    SkinnedMeshRenderer skinnedMeshRenderer;
		public string sortingLayer;
		public int sortingOrder;

		void Awake () 
		{
		    skinnedMeshRenderer = this.GetComponent<SkinnedMeshRenderer>();
			skinnedMeshRenderer.sortingLayerName = sortingLayer;
			skinnedMeshRenderer.sortingOrder = sortingOrder;
		}

	    void OnDestroy()
	    {
	       
	    }
	}
}
