/*
 * Forwards the splash launcher's start event to the inherited Send. It subscribes in Awake and
 * unsubscribes in OnDestroy, so a destroyed instance leaves the static event.
 */
using ElmeNex.Engine.Splashes;

public class StartSplashesFTUEAnalyticsEventSender : AbstractFTUEAnalyticsEventSender {
    void Awake() {
        SplashesLauncher.OnStartSplashes += this.HandleOnStartSplashes;
    }

    void OnDestroy() {
        SplashesLauncher.OnStartSplashes -= this.HandleOnStartSplashes;
    }

    private void HandleOnStartSplashes() {
        this.Send();
    }
}
