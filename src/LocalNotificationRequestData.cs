/*
 * Serializable local notification request with title, message, delay and repeat interval; ToString
 * joins all four on one line.
 */
using System;
using Core.Json;

[Serializable]
public class LocalNotificationRequestData {
	public string Title;
	public string Message;
	public float Delay;
	public LocalNotificationRepetitionType repeatInterval;

	public override string ToString() {
		return "Title: " + Title + " Message: " + Message + " Delay: " + Delay + " repeatInterval: " + repeatInterval;
	}
}
