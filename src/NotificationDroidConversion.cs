/*
 * Serializable pair mapping a droid name to a notification droid name.
 */
using System;

[Serializable]
public class NotificationDroidConversion {
	public string droidName;
	public string notificationDroidName;
}
