/*
 * On start, asks the Android permissions class through Unity's Java bridge whether every
 * permission is granted, passing the current Unity activity. Without them it shows an alert, and
 * dismissing that alert quits the app. With them it either shows the notification request or, if
 * that request was already answered, loads scene 1 with the stored answer. The stored answer is
 * kept in the NotificationDialog player preference, which only OnDismissNotificationDialog writes
 * before it also loads scene 1.
 */
using ObnoNex.Menu.Loading;
using UnityEngine;
using UnityEngine.SceneManagement;
using ObnoNex.AppManager;
using ElmeNex.Core.Utils;

public class AndroidPermissions : MonoBehaviour
{
    /// <summary>
    /// Shared with other scripts, and only ever set to true here, either from the stored answer or
    /// from an approving dialog result.
    /// </summary>
    public static bool notificationsGranted = false;
    void Start()
    {
        AndroidJavaClass UnityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = UnityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
        AndroidJavaClass clsRenneZo = new AndroidJavaClass("com.cytera.rennezo.PermissionsActivity");

        bool hasAllPermissionsGranted = clsRenneZo.CallStatic<bool> ("hasAllPermissionsGranted", activity);

        if (!hasAllPermissionsGranted)
        {
            clsRenneZo.CallStatic ("ShowAlertDialog", activity, Singleton<DordaTo>.Instance.localization.Get("requested_permissions_failed"));
        }
        else
        {
            int notificationDialog = PlayerPrefs.GetInt("NotificationDialog", 0);

            //0 = não exibido, 1 = aprovado, -1 = negado
            if (notificationDialog == 0)
            {
                clsRenneZo.CallStatic("ShowNotificationDialog", activity, Singleton<DordaTo>.Instance.localization.Get("notifications_request"));
            }
            else
            {
                notificationsGranted = (notificationDialog == 1);
                SceneManager.LoadScene(1);
            }
        }
    }

    public void OnDismissAlertDialog(string message)
    {
        Application.Quit();
    }

    public void OnDismissNotificationDialog(string message)
    {
        // Approval is an ordinal match on exactly "1". Any other message, including null, stores
        // -1, so the request is not shown again.
        if (string.Compare(message, "1", System.StringComparison.Ordinal) == 0)
        {
            PlayerPrefs.SetInt("NotificationDialog", 1);
            notificationsGranted = true;
        }
        else
        {
            PlayerPrefs.SetInt("NotificationDialog", -1);
        }
        SceneManager.LoadScene(1);
    }
}
