/*
 * Counts the shown number toward a new value. SetCounter records the start and target and resets
 * the clock, then Update lerps and rounds each frame until the shown value reaches the target.
 */
using UnityEngine;

namespace ObnoNex.UI
{
    /// <summary>
    /// A number on the UI that counts to each new value over tweenTime seconds instead of jumping;
    /// currentCounter is the value shown.
    /// </summary>
    public class CounterTweener : MonoBehaviour
    {
        public TMPro.TextMeshProUGUI label;
        public float tweenTime = 0.5f;

        public int currentCounter { get; private set; }

        private int startCounter;
        private int targetCounter;
        private float elapsed;

        public void SetCounter(int value)
        {
            // Starting from the shown value rather than the old target lets a call made mid-count
            // carry on from where the number is.
            startCounter = currentCounter;
            targetCounter = value;
            elapsed = 0f;
            // With no time the target shows at once, so Update returns early and never divides by
            // a zero tweenTime.
            if (tweenTime <= 0f)
            {
                Show(targetCounter);
            }
        }

        void Update()
        {
            if (currentCounter == targetCounter)
            {
                return;
            }

            elapsed += Time.deltaTime;
            // For example, counting from 0 to 10 with tweenTime 0.5, t is 0.5 after 0.25 s and 5
            // shows.
            float t = Mathf.Clamp01(elapsed / tweenTime);
            Show(t >= 1f ? targetCounter : Mathf.RoundToInt(Mathf.Lerp(startCounter, targetCounter, t)));
        }

        private void Show(int value)
        {
            currentCounter = value;
            if (label == null)
            {
                label = GetComponent<TMPro.TextMeshProUGUI>();
            }
            if (label != null)
            {
                label.text = value.ToString();
            }
        }
    }
}
