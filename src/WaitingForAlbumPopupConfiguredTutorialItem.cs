/*
 * Waits for the album popup to report that it is configured, then waits timeAfterConfigure more
 * seconds before ending the step. PlayTutorial subscribes to window-shown events and the static
 * OnConfigured event, then starts a coroutine that polls albumConfigured each frame. When
 * lockBackInTransition is set, the shown handler disables the popup's back button and card
 * interaction, and the coroutine re-enables both after the delay.
 */
using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.UI.Album;
using UnityEngine;

public class WaitingForAlbumPopupConfiguredTutorialItem : AbstractTutorialItem
{
    public float timeAfterConfigure;
    public bool lockBackInTransition;

    /// <summary>
    /// Set only by HandleOnConfigured, and polled each frame by LogicChain.
    /// </summary>
    private bool albumConfigured;
    private bool tutorialFinished;

    /// <summary>
    /// Both are fetched from the active album popup when it is shown. They stay null if the popup
    /// was shown before PlayTutorial subscribed, and the disable and re-enable steps are then
    /// skipped.
    /// </summary>
    private AlbumPopupWindowConfigurator albumPopupWindowConfigurator;
    private AlbumPopupWindowLogic albumPopupWindowLogic;

    protected override void Awake()
    {
        base.Awake();
    }

    private void OnWindowShown(Window window)
    {
        if (window.WindowId == WindowId.AlbumPopup)
        {
            if (Singleton<WindowManager>.IsInstanceValid)
            {
                Singleton<WindowManager>.Instance.OnWindowShown -= OnWindowShown;
            }

            albumPopupWindowConfigurator = Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.AlbumPopup).GetWindowComponent<AlbumPopupWindowConfigurator>();
            albumPopupWindowLogic = Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.AlbumPopup).GetWindowComponent<AlbumPopupWindowLogic>();

            // The same condition guards the re-enable in LogicChain, so the two changes pair up.
            if (lockBackInTransition && albumPopupWindowConfigurator != null)
            {
                albumPopupWindowConfigurator.backButton.interactable = false;
                albumPopupWindowLogic.DisableCardInteraction = true;
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        AlbumPopupWindowConfigurator.OnConfigured -= HandleOnConfigured;

        if (Singleton<WindowManager>.IsInstanceValid)
        {
            Singleton<WindowManager>.Instance.OnWindowShown -= OnWindowShown;
        }

        StopAllCoroutines();
    }

    public override void PlayTutorial()
    {
        Singleton<WindowManager>.Instance.OnWindowShown += OnWindowShown;
        AlbumPopupWindowConfigurator.OnConfigured += HandleOnConfigured;
        StartCoroutine(LogicChain());
    }

    public override bool IsPlayingTutorial()
    {
        return !tutorialFinished;
    }

    /// <summary>
    /// Unsubscribes on the first configured event, since the static event carries no window
    /// identity.
    /// </summary>
    private void HandleOnConfigured()
    {
        AlbumPopupWindowConfigurator.OnConfigured -= HandleOnConfigured;
        albumConfigured = true;
    }

    private IEnumerator LogicChain()
    {
        while (!albumConfigured)
        {
            yield return null;
        }

        // Starts once the configured flag is seen. With a timeAfterConfigure of 0.5, the controls
        // unlock and the step ends about half a second later.
        yield return new WaitForSeconds(timeAfterConfigure);

        if (lockBackInTransition && albumPopupWindowConfigurator != null)
        {
            albumPopupWindowConfigurator.backButton.interactable = true;
            albumPopupWindowLogic.DisableCardInteraction = false;
        }

        tutorialFinished = true;
        yield return null;
    }
}
