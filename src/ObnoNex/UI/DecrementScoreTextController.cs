using UnityEngine;

namespace ObnoNex.UI
{
    /// <summary>
    /// The label that counts down over a goal or turn panel (id). While the count keeps changing the same
    /// label is updated and shown again; once it hides, the manager forgets it, so the next change gets a
    /// new label.
    /// </summary>
    public class DecrementScoreTextController : FloatingScoreTextController
    {
        [Header("Gradients")]
        public Gradient[] colorGradients;

        /// <summary>
        /// The panel the label belongs to.
        /// </summary>
        public Transform id { get; private set; }

        public void SetID(Transform _id)
        {
            id = _id;
        }

        public void SetColorGradient(int index)
        {
            if (colorGradients != null && index >= 0 && index < colorGradients.Length)
            {
                colorGradient = colorGradients[index];
            }
        }

        /// <summary>
        /// Shows the new text and starts the display time again.
        /// </summary>
        public void UpdateText(string text)
        {
            if (label == null)
            {
                label = GetComponent<TMPro.TextMeshProUGUI>();
            }
            if (label != null)
            {
                label.text = text;
            }

            if (gameObject.activeInHierarchy)
            {
                StopAllCoroutines();
                animValue = 0f;
                StartCoroutine(AnimateGradient());
            }
        }

        protected override void Hide()
        {
            SWFloatingLabelManager manager = GetComponentInParent<SWFloatingLabelManager>();
            if (manager != null)
            {
                manager.RemoveDecrementLabel(this);
            }
            base.Hide();
        }
    }
}
