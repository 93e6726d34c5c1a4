/*
 * Hand tutorial step that points at a tutorial button. PlayTutorial locks the map and waits for
 * the button whose buttonId equals tutorialButtonId to be announced. It then waits
 * timeToActivateTutorialButton seconds before running the base logic chain, and the stored button
 * gives the hand position.
 */
using ElmeNex.Core.Utils;
using ObnoNex.UI;
using UnityEngine;
using ObnoNex.UI.PopUps;
using System.Collections;

public class UITutorialButtonTutorialItem : UIHandTutorialItem
{
    #region Public members
    public float timeToActivateTutorialButton;
    public Vector2 handOffsetPosition;
    #endregion

    #region Private members
    private bool showTutorialButton;
    private TutorialButton tutorialButton;
    #endregion

    #region Base logic methods
    protected override void Awake()
    {
        base.Awake();
        TutorialButton.OnShowTutorialButton += HandleOnShowTutorialButton;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        TutorialButton.OnShowTutorialButton -= HandleOnShowTutorialButton;
        // Stops the wait coroutine so it cannot resume on a destroyed object.
        StopAllCoroutines();
    }

    public override void PlayTutorial()
    {
        StartCoroutine(WaitForShowTutorialButton());
    }

    protected override Vector3 GetTargetViewportPosition()
    {
        // Before the button is announced, the hand goes to the origin.
        if (tutorialButton == null)
            return Vector3.zero;

        Camera cam = Singleton<WindowManager>.Instance.Canvas.worldCamera;

        GameObject tutorialButtonGameObject = tutorialButton.gameObject;

        Vector3 position = cam.WorldToViewportPoint(tutorialButtonGameObject.transform.position);
        // The offset is added in viewport units; a button at (0.5, 0.2) with offset (0, 0.1) gives
        // (0.5, 0.3). The z value comes from this object.
        Vector3 actionWorldPosition = new Vector3(position.x + handOffsetPosition.x, position.y + handOffsetPosition.y, transform.position.z);

        return actionWorldPosition;
    }

    #endregion

    private IEnumerator WaitForShowTutorialButton()
    {
        TutorialMapController.Instance.LockMap();

        while (!showTutorialButton)
        {
            yield return null;
        }

        yield return new WaitForSeconds(timeToActivateTutorialButton);

        ExecuteLogicChain();

        yield return null;
    }

    #region Event handlers
    private void HandleOnShowTutorialButton(TutorialButton tutorialButton)
    {
        if (tutorialButton == null)
            return;

        string tutorialButtonId = tutorialButton.buttonId;
        // Announcements of other buttons are ignored, and a match unsubscribes, so only the first
        // matching button is kept.
        if (this.tutorialButtonId == tutorialButtonId)
        {
            TutorialButton.OnShowTutorialButton -= HandleOnShowTutorialButton;
            showTutorialButton = true;
            this.tutorialButton = tutorialButton;
        }
    }
    #endregion
}
