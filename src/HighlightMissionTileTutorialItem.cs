using UnityEngine;
using System.Collections;
using ObnoNex;
using ElmeNex.Core.Utils;

public class HighlightMissionTileTutorialItem : AbstractTutorialItem
{
    #region Public Methods

    /// <summary>
    /// Play tutorial
    /// </summary>
    public override void PlayTutorial ()
    {
        StartCoroutine(LogicChain());
    }

    /// <summary>
    /// Is playing tutorial
    /// </summary>
    /// <returns><c>true</c>, if playing tutorial , <c>false</c> otherwise.</returns>
    public override bool IsPlayingTutorial()
    {
        return !tutorialFinished;
    }

    #endregion Public Methods

    #region Variables

    /// <summary>
    /// Tutorial is finished.
    /// </summary>
    private bool tutorialFinished = false;

    #endregion Variables

    #region Internal Methods

    /// <summary>
    /// Main logic method.
    /// </summary>
    /// <returns><see cref="System.Collections.IEnumerator"/>.</returns>
    private IEnumerator LogicChain()
    {
        // Waits until the board is stable, so the lock is applied after tiles have settled.
        while (!Match3Manager.Instance.logic.IsBoardStable)
        {
            yield return null;
        }

        // Lock all tiles 
        TutorialBoardController.Instance.LockTilesLayer(true, false);           
        // Locks the whole board without darkness, then opens only the mission tile.
        TutorialBoardController.Instance.UnlockMissionTile();

        // We finish this tutorial item
        tutorialFinished = true;

        // Wait for an explicit play call
        yield return null;
    }

    #endregion Internal Methods
}
