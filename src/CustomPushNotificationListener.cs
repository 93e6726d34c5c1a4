/*
 * Handles Swrve push callbacks for a received notification and for an app opened from one; both
 * bodies are empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Swrve;

public class CustomPushNotificationListener : ISwrvePushNotificationListener
{
    public void OnNotificationReceived(Dictionary<string, object> notificationJson)
	{
		
    }

    public void OnOpenedFromPushNotification(Dictionary<string, object> notificationJson)
    {
		
    }
}
