using ElmeNex.Core.Utils;
using UnityEngine;

namespace ObnoNex.UI
{
    /// <summary>
    /// Drives animator flags from the screen aspect ratio at start and whenever the orientation
    /// changes.
    /// </summary>
    public class iPadPortraitLayout : MonoBehaviour
    {
        private Animator myAnimator;

        // Use this for initialization
        private void Start()
        {
            myAnimator = GetComponent<Animator>();
            OrientationListener.OnOrientationChanged += HandleOnOrientationChanged;

            //Revisamos el ratio para saber que animación reproducir de primera.
            float ratio = Screen.width / (float)Screen.height;
            SetLayoutLogic(ratio);
        }

        private void HandleOnOrientationChanged(ScreenOrientation newOrientation)
        {
            float ratio = Screen.width / (float)Screen.height;
            SetLayoutLogic(ratio);
        }

        //Determina si es iPad y si está en modo portrait para ejecutar la animación deseada.
        //320x480 => 0.666ratio
        private void SetLayoutLogic(float aspectRatio)
        {
            // Width/height in the range [0.7, 1) counts as iPad portrait; 320x480 gives about
            // 0.667, so a phone in portrait stays out of it.
            bool isIPadInPortraitMode = aspectRatio >= 0.7f && aspectRatio < 1;
            myAnimator.SetBool("iPadPortraitLayout", isIPadInPortraitMode);
            // Square screens count as landscape.
            myAnimator.SetBool("Landscape", Screen.width >= Screen.height);
        }

        private void OnDestroy()
        {
            OrientationListener.OnOrientationChanged -= HandleOnOrientationChanged;
        }

    }
}
