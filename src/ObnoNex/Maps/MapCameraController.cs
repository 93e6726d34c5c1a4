/*
 * Enables the map camera and fades an Ixmelix_LookupFilter's settings from their _init values to
 * their _final values over blendingTotalTime seconds, then raises the static OnBlendFinished.
 * InitCamera starts the Blending coroutine, which calls Blend once per frame with elapsed time
 * divided by total time.
 */
using System;
using System.Collections;
using UnityEngine;

namespace ObnoNex.Maps
{
    public class MapCameraController : MonoBehaviour
    {
        [Header("Components")]
        public Camera thisCamera;
        public Ixmelix_LookupFilter fxFilter;

        [Header("FX Values")]
        [SerializeField]
        float amount_init;
        [SerializeField]
        float amount_final = 0.83f;
        [SerializeField]
        float bloom_intensity_init;
        [SerializeField]
        float bloom_intensity_final = 0.1f;
        [SerializeField]
        float bloom_threshold_init;
        [SerializeField]
        float bloom_threshold_final = 0.179f;
        [SerializeField]
        float depthfog_init;
        [SerializeField]
        float depthfog_final = 0.94f;
        [SerializeField]
        float fogcolor_alpha_init;
        [SerializeField]
        float fogcolor_alpha_final = 90.0f;
        [SerializeField]
        float blendingTotalTime = 1.0f;

        float blendingCurrentTime;
        /// <summary>
        /// Cached yield instruction, reused by every loop iteration.
        /// </summary>
        WaitForEndOfFrame wait;

        /// <summary>
        /// Static, so it is shared by every instance and subscribers stay attached until they
        /// unsubscribe.
        /// </summary>
        public static Action OnBlendFinished;

        void Reset()
        {
            thisCamera = GetComponent<Camera>();
            fxFilter = GetComponent<Ixmelix_LookupFilter>();
        }

        void OnDestroy()
        {
            StopAllCoroutines();
        }

        public void InitCamera()
        {
						thisCamera.enabled = true;
						InitFx();
        }

        void InitFx()
        {
            blendingCurrentTime = 0.0f;
            wait = new WaitForEndOfFrame();
            StartCoroutine(Blending());
        }

        IEnumerator Blending()
        {
            // Example with total 1.0 and 0.25 s frames: Blend gets 0, 0.25, 0.5, 0.75, then the
            // final Blend(1) lands exactly on the _final values; a total of 0 or less skips the
            // loop entirely.
            while (blendingCurrentTime < blendingTotalTime)
            {
                Blend(blendingCurrentTime / blendingTotalTime);
                yield return wait;
                blendingCurrentTime += Time.deltaTime;
            }
            Blend(1.0f);

            if (OnBlendFinished != null)
            {
                OnBlendFinished();
            }
        }

        void Blend(float blend_amount)
        {
            if (fxFilter != null)
            {
                fxFilter.amount = Mathf.Lerp(amount_init, amount_final, blend_amount);
                fxFilter.Bloom_intensity = Mathf.Lerp(bloom_intensity_init, bloom_intensity_final, blend_amount);
                fxFilter.Bloom_threshold = Mathf.Lerp(bloom_threshold_init, bloom_threshold_final, blend_amount);
                fxFilter.DepthFog = Mathf.Lerp(depthfog_init, depthfog_final, blend_amount);
                // Fog alpha fields are on a 0–255 scale, so 90 becomes about 0.353; the fog RGB is
                // left unchanged.
                fxFilter.fogColor = new Color(fxFilter.fogColor.r, fxFilter.fogColor.g, fxFilter.fogColor.b, Mathf.Lerp(fogcolor_alpha_init / 255f, fogcolor_alpha_final / 255f, blend_amount));
            }
        }
    }
}
