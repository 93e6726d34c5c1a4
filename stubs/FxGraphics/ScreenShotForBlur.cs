// Stands in for the FxGraphics blur effect's screenshot component (FxGraphics.Blur.ScreenShotForBlur):
// the effect grabs the screen at the end of a frame to draw a blurred background and then raises
// OnBlurScreenshotTaken. Nothing is drawn headless, so the grab is the end of the frame it starts in.
using System;
using System.Collections;
using UnityEngine;

namespace FxGraphics.Blur
{
    public class ScreenShotForBlur : MonoBehaviour
    {
        public static event Action OnBlurScreenshotTaken;

        void OnEnable()
        {
            StartCoroutine(TakeScreenShot());
        }

        IEnumerator TakeScreenShot()
        {
            yield return new WaitForEndOfFrame();
            if (OnBlurScreenshotTaken != null)
                OnBlurScreenshotTaken();
        }
    }
}
