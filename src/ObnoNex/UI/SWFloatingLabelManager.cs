/*
 * Supplies floating labels from per-index lists, reusing inactive ones before creating new ones.
 * Index 0 labels come from the PoolManager pool registered in Start; other indices instantiate
 * their prefab directly. ManageDecrementLabel keeps at most one decrement label per Transform in a
 * dictionary and updates its text on repeat calls. RemoveDecrementLabel drops the entry, so the
 * next call for that Transform creates a fresh label.
 */
using System.Collections.Generic;
using Core.Pools.MeldaVio;
using ElmeNex.Core.Utils;
using UnityEngine;

namespace ObnoNex.UI
{
    public class SWFloatingLabelManager : FloatingLabelManager
    {
        /// <summary>
        /// Keyed by the Transform passed to ManageDecrementLabel. That same Transform is stored as
        /// the controller's id, which RemoveDecrementLabel uses as the key.
        /// </summary>
        Dictionary<Transform, DecrementScoreTextController> decrementLabelDictionary = new Dictionary<Transform, DecrementScoreTextController>();
        void Start()
        {
            // Must run before any index 0 label is requested, because GetLabelFromPool fetches
            // index 0 labels from this registered pool.
            Singleton<PoolManager>.Instance.Register(floatingLabel[0].gameObject);
        }
        protected override FloatingLabel GetLabelFromPool(int cacheIndex)
        {
            // A label counts as free once its GameObject is inactive, so labels return to use by
            // being deactivated.
            for (int i = 0; i < LabelsLists[cacheIndex].Count; i++)
            {
                if (!LabelsLists[cacheIndex][i].gameObject.activeSelf)
                {
                    return LabelsLists[cacheIndex][i];
                }
            }

            GameObject newLabel = null;
            if (cacheIndex != 0)
                newLabel = GameObject.Instantiate(floatingLabel[cacheIndex].gameObject) as GameObject;
            else
                newLabel = Singleton<PoolManager>.Instance.GetPool(floatingLabel[cacheIndex].gameObject).GetElement().gameObject;
            SWFloatingLabel fLabel = newLabel.GetComponent<SWFloatingLabel>();
            TMPro.TextMeshProUGUI mesh = newLabel.GetComponent<TMPro.TextMeshProUGUI>();
            // Passing false keeps the prefab's local layout instead of its world position. Being
            // the first sibling draws the new label beneath later siblings.
            mesh.rectTransform.SetParent(this.transform, false);
            mesh.rectTransform.SetAsFirstSibling();
            // Added to the list so later calls can reuse it once it deactivates.
            LabelsLists[cacheIndex].Add(fLabel);

            Canvas myCanvas = GetComponent<Canvas>();
            Camera myCamera = null;
            // Only a ScreenSpaceCamera canvas has a camera to pass; other render modes pass null.
            if (myCanvas.renderMode == RenderMode.ScreenSpaceCamera)
            {
                myCamera = myCanvas.worldCamera;
            }
            fLabel.SetCameras(camera3D, myCamera);
            return fLabel;
        }

        public FloatingLabel ShowLabel(string _text, Vector3 _uiPosition, float _animTime = 1, Sprite _image = null, int indexCache = 0)
        {
            FloatingLabel currentFloatingLabel = GetLabelFromPool(indexCache);

            currentFloatingLabel.EnableLabel(_text, _uiPosition, _animTime, _image);

            return currentFloatingLabel;
        }

        /// <summary>
        /// The first call for a Transform shows a new label at its world position; later calls only
        /// change the text.
        /// </summary>
        public void ManageDecrementLabel(string _text, Transform _uiPosition, float _animTime = 1, Sprite _image = null, int indexCache = 0)
        {
            if (decrementLabelDictionary.ContainsKey(_uiPosition))
            {
                decrementLabelDictionary[_uiPosition].GetComponent<DecrementScoreTextController>().UpdateText(_text);
            }
            else
            {
                FloatingLabel decrementLabel = ShowLabel(_text, _uiPosition.position, _animTime, _image, indexCache);
                DecrementScoreTextController decrementScoreTextController = decrementLabel.GetComponent<DecrementScoreTextController>();
                decrementScoreTextController.SetID(_uiPosition);
                decrementScoreTextController.SetColorGradient(3);
                decrementScoreTextController.UpdateText(_text);
                decrementLabelDictionary.Add(_uiPosition, decrementScoreTextController);
            }
        }

        public void RemoveDecrementLabel(DecrementScoreTextController decrementScoreTextController)
        {
            // ContainsValue scans every entry, and removal uses the controller's stored id as the
            // key.
            if (decrementLabelDictionary.ContainsValue(decrementScoreTextController))
            {
                decrementLabelDictionary.Remove(decrementScoreTextController.id);
            }
        }
    }
}
