/*
 * Fades a renderer's material in when the board is shown and out when it is hidden, skipped for
 * levels that use the horizontal slide. Each event starts a coroutine that waits delayedTime, then
 * sets the direction flags and resets progress. Update then advances the active fade each frame by
 * writing the shader's _Alpha float.
 */
using UnityEngine;
using System.Collections;
using ObnoNex.blackBoard;

namespace ObnoNex.Game.Match3Engine.BoardGame
{
    public class RenderCameraFade : MonoBehaviour
    {
        private bool startFadeIn = false;
        private bool startFadeOut = false;
        private float timeToFade = 0;
        private float timeCounter = 0;
        private Material material;
        
        private void Awake()
        {
            // Renderer.material gives this object its own material instance, so alpha changes do
            // not touch other renderers sharing the asset.
            material = GetComponent<Renderer>().material;
            Match3Logic.OnShowBoard += HandleOnFadeInBoard;
            Match3Logic.OnHideBoard += HandleOnFadeOutBoard;
        }

        private void OnDestroy()
        {
            Match3Logic.OnShowBoard -= HandleOnFadeInBoard;
            Match3Logic.OnHideBoard -= HandleOnFadeOutBoard;
        }

        private void Update()
        {
            if (startFadeIn)
            {
                FadingIn();
            }
            if (startFadeOut)
            {
                FadingOut();
            }
        }

        private void HandleOnFadeInBoard(float delayedTime, float durationTime)
        {
            if (BlackBoard.Instance.Level.isHorizontalInOut)
                return;

            StartCoroutine(FadeIn(delayedTime, durationTime));
        }

        private void HandleOnFadeOutBoard(float delayedTime, float durationTime)
        {
            if (BlackBoard.Instance.Level.isHorizontalInOut)
                return;

            StartCoroutine(FadeOut(delayedTime, durationTime));
        }

        private IEnumerator FadeIn(float time, float durationTime)
        {
            yield return new WaitForSeconds(time);
            DoFadeIn(durationTime);
        }

        private IEnumerator FadeOut(float time, float durationTime)
        {
            yield return new WaitForSeconds(time);
            DoFadeOut(durationTime);
        }

        /// <summary>
        /// Starting either direction cancels the other and restarts progress at 0, so a hide during
        /// a fade-in jumps alpha back to 1 on the next frame.
        /// </summary>
        protected void DoFadeOut(float durationTime)
        {
            startFadeIn = false;
            startFadeOut = true;
            timeToFade = durationTime;
            timeCounter = 0f;
        }

        protected void DoFadeIn(float durationTime)
        {
            startFadeIn = true;
            startFadeOut = false;
            timeToFade = durationTime;
            timeCounter = 0f;
        }

        /// <summary>
        /// timeCounter is normalized progress, and each frame adds deltaTime / timeToFade: a 0.5 s
        /// fade at 60 fps adds about 0.033, so it takes roughly 30 frames. Lerp clamps any
        /// overshoot past 1 to full alpha, and the flag clears on the following frame.
        /// </summary>
        private void FadingIn()
        {
            if (timeCounter <= 1f)
            {
                timeCounter += (Time.deltaTime * 1f) / timeToFade;
                material.SetFloat("_Alpha", Mathf.Lerp(0.0f, 1.0f, timeCounter));
            }
            else
            {
                startFadeIn = false;
            }
        }

        /// <summary>
        /// Mirrors FadingIn, taking alpha from 1 down to 0.
        /// </summary>
        private void FadingOut()
        {
            if (timeCounter <= 1f)
            {
                timeCounter += (Time.deltaTime * 1f) / timeToFade;
                material.SetFloat("_Alpha", Mathf.Lerp(1.0f, 0.0f, timeCounter));
            }
            else
            {
                startFadeOut = false;
            }
        }
    }
}
