using UnityEngine;

public class AwakeFTUEAnalyticsSender : AbstractFTUEAnalyticsEventSender {

	// Use this for initialization
	private void Awake () {
		// Sends as soon as the object is created or activated for the first time.
		this.Send();
	}
}
