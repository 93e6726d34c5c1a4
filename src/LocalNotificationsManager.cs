/*
 * Schedules Android local reminders when the app pauses or DordaTo signals it is about to quit,
 * and cancels them again when the app resumes. Scheduling reads the local notification settings
 * from the DordaTo configuration. It builds a lives-refill request, a gate-unlock request and one
 * request per temporized entry, each under its own id. Message placeholders are filled with the
 * selected droid and chapter names from BlackBoard, mapped through the inspector conversion
 * tables. The count of temporized entries is stored in PlayerPrefs, so a later clear, even in
 * another session, cancels the same id range.
 */
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using UnityEngine;

using System;
using System.Collections.Generic;
using Core.Json;

public class LocalNotificationsManager : MonoBehaviour
{
    /// <summary>
    /// These fallbacks are used when BlackBoard is unavailable or holds an empty name.
    /// </summary>
    private const string DEFAULT_DROID_NAME = "BB-8";
    private const string DEFAULT_MAP_NAME = "Jakku";

    /// <summary>
    /// The lookups loop over these arrays without a null check, so both must be assigned in the
    /// inspector.
    /// </summary>
    public NotificationChapterConversion[] chaptersConversions;
    public NotificationDroidConversion[] droidsConversions;

    /// <summary>
    /// Cached after the first successful read from the settings and reused as the title of every
    /// later request.
    /// </summary>
    private string notificationsTitle;

    /// <summary>
    /// Hooks the before-quit event so ScheduleNotifications also runs when DordaTo signals a quit,
    /// not only on a pause.
    /// </summary>
    private void Awake()
    {
        if (Singleton<DordaTo>.IsInstanceValid)
        {
            Singleton<DordaTo>.Instance.OnBeforeApplicationQuit += this.HandleOnDordaToBeforeDestroy;
        }
        else
        {
            Debug.LogError("[LocalNotificationsManager] - Awake: DordaTo.Instance is NULL");
        }
    }

    /// <summary>
    /// Removes the hook so DordaTo keeps no handler bound to a destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        if (Singleton<DordaTo>.IsInstanceValid)
        {
            Singleton<DordaTo>.Instance.OnBeforeApplicationQuit -= this.HandleOnDordaToBeforeDestroy;
        }
    }

    /// <summary>
    /// Pausing schedules and resuming clears; before DordaTo is ready nothing can be scheduled,
    /// so any leftover reminders are only cleared.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (DordaTo.isReady)
        {
            if (pauseStatus)
            {
                this.ScheduleNotifications();
            }
            else
            {
                this.ClearNotifications();
            }
        }
        else
        {
            this.ClearNotifications();
        }
    }

    /// <summary>
    /// Unsubscribes before scheduling, so a repeated quit signal cannot schedule the reminders a
    /// second time.
    /// </summary>
    private void HandleOnDordaToBeforeDestroy()
    {
        if (Singleton<DordaTo>.IsInstanceValid)
        {
            Singleton<DordaTo>.Instance.OnBeforeApplicationQuit -= this.HandleOnDordaToBeforeDestroy;
        }

        this.ScheduleNotifications();
    }

    /// <summary>
    /// Returns without doing anything when any link from DordaTo down to LocalNotifications is
    /// missing.
    /// </summary>
    private void ScheduleNotifications()
    {
        if (Singleton<DordaTo>.IsInstanceValid && Singleton<DordaTo>.Instance.configuration != null && Singleton<DordaTo>.Instance.configuration.settings != null && Singleton<DordaTo>.Instance.configuration.settings.LocalNotifications != null)
        {
            LocalNotificationSettings localNotifications = null;

            if (Singleton<DordaTo>.IsInstanceValid)
            {
                if (Singleton<DordaTo>.Instance.configuration != null)
                {
                    if (Singleton<DordaTo>.Instance.configuration.settings != null)
                    {
                        localNotifications = Singleton<DordaTo>.Instance.configuration.settings.LocalNotifications;
                    }
                    else
                    {
                        Debug.LogError("[LocalNotificationsManager] - ScheduleNotifications: Settings is NULL");
                    }
                }
                else
                {
                    Debug.LogError("[LocalNotificationsManager] - ScheduleNotifications: Configuration is NULL");
                }
            }

            if (localNotifications == null)
            {
                return;
            }

            // A null entry for either fixed reminder is skipped by the called method; the others
            // are still scheduled.
            this.ScheduleLiveFullfillNotification(localNotifications.livesRefilledNotification);
            this.ScheduleLiveUnlockGateNotification(localNotifications.gateUnlockNotification);

            // Each temporized entry gets an id offset from Scheduled_temporized by its list
            // index, so list order decides which id each reminder owns.
            List<TemporizedLocalNotificationData> temporizedNotifications = localNotifications.temporizedNotifications;

            if (temporizedNotifications != null)
            {
                // With three entries the ids are Scheduled_temporized, Scheduled_temporized + 1
                // and Scheduled_temporized + 2.
                for (int i = 0; i < temporizedNotifications.Count; i++)
                {
                    this.ScheduleTemporizedNotification(temporizedNotifications[i], i);
                }

                // Null entries still count here, so the stored range covers every index in the
                // list, which is the range ClearNotifications cancels.
                PlayerPrefs.SetInt("LocalScheduledNotificationsNumber", temporizedNotifications.Count);
            }
        }
    }

    /// <summary>
    /// The delay is the health controller's seconds until lives are full; a delay of zero or less
    /// is dropped later in ScheduleNotification.
    /// </summary>
    private void ScheduleLiveFullfillNotification(LocalNotificationData notificationConfig)
    {
        if (notificationConfig == null)
        {
            return;
        }

        LocalNotificationRequestData notification = new LocalNotificationRequestData();
        notification.Title = this.GetNotificationsTitle();
        notification.Message = this.FormatMessage(notificationConfig.GetMessage(), notificationConfig.formatSources);
        notification.repeatInterval = notificationConfig.repetitionType;
        notification.Delay = this.GetTimeToRefillLives();
        this.ScheduleNotification(notification, (int) LocalNotificationsIds.Lives_fulfilled);
    }

    /// <summary>
    /// Skipped when the gates controller is missing; the delay is that controller's remaining time
    /// until the gate unlocks.
    /// </summary>
    private void ScheduleLiveUnlockGateNotification(LocalNotificationData notificationConfig)
    {
        if (notificationConfig == null || !Singleton<DordaTo>.IsInstanceValid || Singleton<DordaTo>.Instance.gatesController == null)
        {
            return;
        }

        LocalNotificationRequestData notification = new LocalNotificationRequestData();
        notification.Title = this.GetNotificationsTitle();
        notification.Message = this.FormatMessage(notificationConfig.GetMessage(), notificationConfig.formatSources);
        notification.repeatInterval = notificationConfig.repetitionType;
        notification.Delay = Singleton<DordaTo>.Instance.gatesController.GetTimeToUnlockGate();
        this.ScheduleNotification(notification, (int) LocalNotificationsIds.Live_unlock_gate);
    }

    private void ScheduleTemporizedNotification(TemporizedLocalNotificationData notificationConfig, int number)
    {
        if (notificationConfig == null)
        {
            return;
        }

        LocalNotificationRequestData notification = new LocalNotificationRequestData();
        notification.Title = this.GetNotificationsTitle();
        notification.Message = this.FormatMessage(notificationConfig.GetMessage(), notificationConfig.formatSources);
        notification.repeatInterval = notificationConfig.repetitionType;
        // Days are converted to seconds; for example, 2 days gives 2 * 24 * 3600 = 172800.
        notification.Delay = notificationConfig.days * 24 * 3600;
        this.ScheduleNotification(notification, number + (int) LocalNotificationsIds.Scheduled_temporized);
    }

    /// <summary>
    /// Requests with a non-positive delay are dropped, and nothing is sent unless notification
    /// permission was granted. The delay is rounded up to whole seconds, so 12.2 becomes 13. Every
    /// request uses the same accent color and the inexact execution mode.
    /// </summary>
    public void ScheduleNotification(LocalNotificationRequestData notification, int localNotificationId)
    {
        if (notification == null)
        {
            return;
        }

        if (notification.Delay <= 0)
        {
            return;
        }
        
        if (AndroidPermissions.notificationsGranted)
        {
            AndroidLocalNotification.SendNotification(localNotificationId, (long) (Mathf.CeilToInt(notification.Delay)), notification.Title, notification.Message, new Color32(245, 147, 49, 0xff), true, true, true, string.Empty, AndroidLocalNotification.NotificationExecuteMode.Inexact);
        }
    }

    /// <summary>
    /// Cancels the fixed lives and gate ids, then the contiguous temporized range starting at
    /// Scheduled_temporized recorded by the last schedule.
    /// </summary>
    private void ClearNotifications()
    {
        AndroidLocalNotification.CancelNotification((int) LocalNotificationsIds.Lives_fulfilled);
        AndroidLocalNotification.CancelNotification((int) LocalNotificationsIds.Live_unlock_gate);

        // When the key was never written, GetInt returns 0, so only the two fixed ids are
        // cancelled.
        int temporizedScheduledSize = PlayerPrefs.GetInt("LocalScheduledNotificationsNumber");

        if (temporizedScheduledSize > 0)
        {
            // For a stored count of 3, this cancels Scheduled_temporized through
            // Scheduled_temporized + 2.
            for (int i = (int) LocalNotificationsIds.Scheduled_temporized; i < ((int) LocalNotificationsIds.Scheduled_temporized + temporizedScheduledSize); i++)
            {
                AndroidLocalNotification.CancelNotification(i);
            }
        }
    }

    /// <summary>
    /// Each source becomes a positional argument in list order. For example, with the sources
    /// [DROID_NAME, MAP], {0} takes the droid name and {1} takes the map name. With no sources the
    /// text is returned as is, so its braces are not parsed.
    /// </summary>
    private string FormatMessage(string text, List<LocalNotificationFormatSourceType> formatSources)
    {
        if (formatSources == null || formatSources.Count == 0)
        {
            return text;
        }
        else
        {
            List<string> args = new List<string>();

            for (int i = 0; i < formatSources.Count; i++)
            {
                args.Add(this.GetSourceText(formatSources[i]));
            }

            return string.Format(text, args.ToArray());
        }
    }

    /// <summary>
    /// An unknown source type yields an empty string, so the positions of the later arguments still
    /// line up.
    /// </summary>
    private string GetSourceText(LocalNotificationFormatSourceType type)
    {
        string result = string.Empty;

        switch (type)
        {
            case LocalNotificationFormatSourceType.DROID_NAME:

                result = this.GetDroidName();
                break;

            case LocalNotificationFormatSourceType.MAP:

                result = this.GetMap();
                break;

            default:

                result = string.Empty;
                break;
        }

        return result;
    }

    /// <summary>
    /// Uses the mapped display name when a conversion exists; otherwise it uses BlackBoard's raw
    /// selected name.
    /// </summary>
    private string GetDroidName()
    {
        if (!BlackBoard.IsInstanceValid || string.IsNullOrEmpty(BlackBoard.Instance.droidSelectedName))
        {
            return DEFAULT_DROID_NAME;
        }

        string conversion = this.GetDroidConversion(BlackBoard.Instance.droidSelectedName);

        if (string.IsNullOrEmpty(conversion))
        {
            conversion = BlackBoard.Instance.droidSelectedName;
        }

        return conversion;
    }

    /// <summary>
    /// Follows the same fallback order as GetDroidName: the default name, then the mapped chapter
    /// name, then the raw chapter name.
    /// </summary>
    private string GetMap()
    {
        if (!BlackBoard.IsInstanceValid || string.IsNullOrEmpty(BlackBoard.Instance.chapterName))
        {
            return DEFAULT_MAP_NAME;
        }

        string conversion = this.GetChapterConversion(BlackBoard.Instance.chapterName);

        if (string.IsNullOrEmpty(conversion))
        {
            conversion = BlackBoard.Instance.chapterName;
        }

        return conversion;
    }

    /// <summary>
    /// Reads the DordaTo instance without a validity check; it is reached only after
    /// ScheduleNotifications has confirmed the instance is valid.
    /// </summary>
    private int GetTimeToRefillLives()
    {
        return Singleton<DordaTo>.Instance.healthController.GetSecondsToRefillLives();
    }

    /// <summary>
    /// The first matching entry wins; returns null when there is no match, and the caller then
    /// falls back to the raw name.
    /// </summary>
    private string GetChapterConversion(string chapterName)
    {
        for (int i = 0; i < this.chaptersConversions.Length; i++)
        {
            if (this.chaptersConversions[i].chapterName == chapterName)
            {
                return this.chaptersConversions[i].notificationMapName;
            }
        }

        return null;
    }

    private string GetDroidConversion(string droidName)
    {
        for (int i = 0; i < this.droidsConversions.Length; i++)
        {
            if (this.droidsConversions[i].droidName == droidName)
            {
                return this.droidsConversions[i].notificationDroidName;
            }
        }

        return null;
    }

    /// <summary>
    /// A null or empty title is not kept, so the next call reads the settings again.
    /// </summary>
    private string GetNotificationsTitle()
    {
        if (string.IsNullOrEmpty(this.notificationsTitle))
        {
            this.notificationsTitle = Singleton<DordaTo>.Instance.configuration.settings.LocalNotifications.GetNotificationsTitle();
        }

        return this.notificationsTitle;
    }
}
