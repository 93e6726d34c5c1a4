/*
 * Hides the listed renderers in Awake and shows them again when the blur screenshot event fires.
 * The rendering flag mirrors that visibility.
 */
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Characters
{
    public class WaitForBlurToRender : MonoBehaviour
    {
        public Renderer[] renderers;
        public bool rendering = true;

        /// <summary>
        /// Runs in the editor. The array includes a Renderer on this GameObject itself as well as
        /// those on children.
        /// </summary>
        void Reset()
        {
            renderers = GetComponentsInChildren<Renderer>();
        }

        void Awake()
        {
            // Subscribes before hiding the renderers, and OnDestroy removes the handler.
            FxGraphics.Blur.ScreenShotForBlur.OnBlurScreenshotTaken += HandleOnBlurScreenshotTaken;

            foreach (Renderer r in renderers)
            {
                r.enabled = false;
            }
            rendering = false;
        }

        public void OnDestroy()
        {
            FxGraphics.Blur.ScreenShotForBlur.OnBlurScreenshotTaken -= HandleOnBlurScreenshotTaken;
        }

        /// <summary>
        /// Has no guard against repeats, so each screenshot event enables all renderers again.
        /// </summary>
        void HandleOnBlurScreenshotTaken()
        {
            foreach (Renderer r in renderers)
            {
                r.enabled = true;
            }
            rendering = true;
        }	
    }
}
