using UnityEngine;

/// <summary>
/// Throw Abstract Tutorial launcher on show tutorial button.
/// If this tutorial launcher will only be throw for a tutorial button,
/// fill in the field tutorialButtonId.
/// </summary>
public class OnTutorialButtonShowedTutorialLauncher : AbstractTutorialLauncher
{
    public string tutorialButtonId;
    void Awake ()
    {
        TutorialButton.OnShowTutorialButton += HandleOnShowTutorialButton;
    }

    void OnDestroy ()
    {
        TutorialButton.OnShowTutorialButton -= HandleOnShowTutorialButton;
    }

    void HandleOnShowTutorialButton (TutorialButton tutorialButton)
    {
        // A null button is ignored; it does not unsubscribe.
        if (tutorialButton == null) {
            return;
        }

        string id = tutorialButton.buttonId;

        // An unset tutorialButtonId matches any tutorial button.
        if (string.IsNullOrEmpty (tutorialButtonId) || tutorialButtonId == id) {
            TutorialButton.OnShowTutorialButton -= HandleOnShowTutorialButton;
            PlayTutorialItems ();
        }
    }
}
