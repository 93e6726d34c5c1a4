/*
 * Pools floating labels, one list per prefab. Awake makes an empty list for each prefab.
 * GetLabelFromPool hands back a hidden label from that prefab's list, or makes a new one under
 * this object and keeps it for reuse. Lists only grow.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObnoNex.UI
{
    /// <summary>
    /// Shows floating labels from a pool per label prefab (floatingLabel[i] fills LabelsLists[i]); a hidden
    /// label is reused before a new one is made.
    /// </summary>
    public class FloatingLabelManager : MonoBehaviour
    {
        [Header("Label prefabs")]
        public FloatingLabel[] floatingLabel;

        [Header("References")]
        public Camera camera3D;

        protected List<FloatingLabel>[] LabelsLists;

        protected virtual void Awake()
        {
            // The lists match floatingLabel in length, so cacheIndex must be a valid prefab index.
            LabelsLists = new List<FloatingLabel>[floatingLabel.Length];
            for (int i = 0; i < LabelsLists.Length; i++)
            {
                LabelsLists[i] = new List<FloatingLabel>();
            }

            if (camera3D == null)
            {
                camera3D = Camera.main;
            }
        }

        protected virtual FloatingLabel GetLabelFromPool(int cacheIndex)
        {
            for (int i = 0; i < LabelsLists[cacheIndex].Count; i++)
            {
                // activeSelf checks only the label's own flag, which its Awake and hiding turn
                // off.
                if (!LabelsLists[cacheIndex][i].gameObject.activeSelf)
                {
                    return LabelsLists[cacheIndex][i];
                }
            }

            FloatingLabel label = Instantiate(floatingLabel[cacheIndex], transform);
            LabelsLists[cacheIndex].Add(label);

            Canvas canvas = GetComponentInParent<Canvas>();
            // A canvas camera is passed only in ScreenSpaceCamera mode; otherwise null makes the
            // label place itself in screen pixels. Cameras are set once, at creation.
            label.SetCameras(camera3D, (canvas != null && canvas.renderMode == RenderMode.ScreenSpaceCamera) ? canvas.worldCamera : null);
            return label;
        }
    }
}
