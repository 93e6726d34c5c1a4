/*
 * Calls the inherited Send each time the Button on the same object is clicked. RequireComponent
 * ensures that Button is present; the listener is added in Awake and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

    [RequireComponent(typeof(Button))]
    public class UIButtonFTUEAnalyticsEventSender : AbstractFTUEAnalyticsEventSender {

        private Button button;

        void Awake() {
            this.button = this.GetComponent<Button>();
            this.button.onClick.AddListener(this.HandleOnClick);
        }

        void OnDestroy() {
            // Skips removal when the Button reference is null or already destroyed.
            if (this.button != null) {
                this.button.onClick.RemoveListener(this.HandleOnClick);
            }
        }

        private void HandleOnClick() {
            this.Send();
        }
    }
