using UnityEngine;

namespace ObnoNex.UI
{
    /// <summary>
    /// A label that floats over the game for a moment (points, counter changes), placed over a world
    /// target or at a UI position. It starts hidden; the manager's pool treats a hidden label as free.
    /// </summary>
    public abstract class FloatingLabel : MonoBehaviour
    {
        /// <summary>
        /// World offset from the target at which the label shows.
        /// </summary>
        public Vector3 targetOffset;

        protected RectTransform myRectTransform;
        /// <summary>
        /// Camera that sees the targets.
        /// </summary>
        protected Camera camera3D;
        /// <summary>
        /// Camera of the label's canvas; null for an overlay canvas.
        /// </summary>
        protected Camera uiCamera;

        protected virtual void Awake()
        {
            myRectTransform = GetComponent<RectTransform>();
            this.gameObject.SetActive(false);
        }

        public void SetCameras(Camera _camera3D, Camera _uiCamera)
        {
            camera3D = _camera3D;
            uiCamera = _uiCamera;
        }

        public abstract void EnableLabel(string _text, Color _color, Transform _target, float _animTime = 1f, Sprite _sprite = null);

        public abstract void EnableLabel(string _text, Transform _target, float _animTime = 1f, Sprite _sprite = null);

        public abstract void EnableLabel(string _text, Vector3 _uiPosition, float _animTime = 1f, Sprite _sprite = null);

        /// <summary>
        /// The position on the label's canvas of a viewport point: screen pixels on an overlay canvas, or the
        /// point of the canvas plane (at the label's depth) that the canvas camera sees there.
        /// </summary>
        protected Vector3 ViewportToScreenPoint(Vector3 viewportPoint)
        {
            if (uiCamera == null)
            {
                return new Vector3(viewportPoint.x * Screen.width, viewportPoint.y * Screen.height, 0f);
            }

            float depth = Vector3.Dot(myRectTransform.position - uiCamera.transform.position, uiCamera.transform.forward);
            return uiCamera.ViewportToWorldPoint(new Vector3(viewportPoint.x, viewportPoint.y, depth));
        }
    }
}
