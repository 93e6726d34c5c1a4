/*
 * Serializable pair mapping a chapter name to a notification map name.
 */
using System;

[Serializable]
public class NotificationChapterConversion {
	public string chapterName;
	public string notificationMapName;
}
