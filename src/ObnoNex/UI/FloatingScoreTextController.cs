using System.Collections;
using UnityEngine;

namespace ObnoNex.UI
{
    /// <summary>
    /// The text of a floating score label: each time it shows it stays timeDisplayed seconds, then its
    /// colour runs through colorGradient over timeFading seconds and the label hides (which frees it in
    /// the pool).
    /// </summary>
    public class FloatingScoreTextController : MonoBehaviour
    {
        [Header("Timing")]
        public float timeDisplayed = 1f;
        public float timeFading = 0.5f;

        [Header("Colour")]
        public Gradient colorGradient;

        protected Color gradientValue;
        /// <summary>
        /// Position in colorGradient, from 0 when shown to 1 when hidden.
        /// </summary>
        protected float animValue;
        protected TMPro.TextMeshProUGUI label;

        protected virtual void OnEnable()
        {
            if (label == null)
            {
                label = GetComponent<TMPro.TextMeshProUGUI>();
            }
            animValue = 0f;
            StartCoroutine(AnimateGradient());
        }

        protected virtual void OnDisable()
        {
            StopAllCoroutines();
        }

        protected virtual void Update()
        {
            if (colorGradient == null)
            {
                return;
            }
            gradientValue = colorGradient.Evaluate(animValue);
            if (label != null)
            {
                label.color = gradientValue;
            }
        }

        protected virtual IEnumerator AnimateGradient()
        {
            yield return new WaitForSeconds(timeDisplayed);

            float time = 0f;
            while (time < timeFading)
            {
                time += Time.deltaTime;
                animValue = Mathf.Clamp01(time / timeFading);
                yield return null;
            }
            animValue = 1f;
            Hide();
        }

        protected virtual void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
