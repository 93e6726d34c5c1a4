/*
 * Forwards the splash launcher's finish event to the inherited Send. It subscribes in Awake and
 * unsubscribes in OnDestroy, so a destroyed instance leaves the static event.
 */
using ElmeNex.Engine.Splashes;

public class FinishSplashesFTUEAnalyticsEventSender : AbstractFTUEAnalyticsEventSender {
    void Awake() {
        SplashesLauncher.OnFinishSplashes += this.HandleOnFinishSplashes;
    }

    void OnDestroy() {
        SplashesLauncher.OnFinishSplashes -= this.HandleOnFinishSplashes;
    }

    private void HandleOnFinishSplashes() {
        this.Send();
    }
}
