using UnityEngine;
using System.Collections;
using ElmeNex.Core.Utils;

/// <summary>
/// Locks the board once it is ready, either around a tutorial match or completely.
/// </summary>
public class LockBoardTutorialItem : AbstractBoardTutorialItem
{
    #region External Properties

    /// <summary>
    /// If <see cref="true"/> Tutorial wait for a stable board before execute.
    /// </summary>
    public bool waitForStableBoard;

    /// <summary>
    /// If <see cref="true"/> Tutorial forces the board lock even when tutorial is not playing.
    /// </summary>
    public bool forceLockAll;
    #endregion External Properties

    #region Variables

    /// <summary>
    /// Tutorial done.
    /// </summary>
    bool tutorialFinished = false;

    /// <summary>
    /// Apply darkness on all tiles unlocked
    /// </summary>
    public bool applyDarkness;

    #endregion Variables

    #region Internal Methods

    /// <summary>
    /// Main logic method.
    /// </summary>
    /// <returns><see cref="System.Collections.IEnumerator"/>.</returns>
    IEnumerator LogicChain ()
    {
        // Check for a full stable board
        while (waitForStableBoard && !Match3Manager.Instance.logic.IsBoardStable)
        {
            yield return null;
        }
        
        // A configured match with a tile to move spawns that match and leaves it unlocked;
        // otherwise every tile is locked.
        if (tutorialBoardConfig.tutorialTiles.Count > 0 && tutorialBoardConfig.tutorialTileToMove != null)
        {          
            TutorialBoardController.Instance.SpawnAndProtectTutorialMatch(tutorialBoardConfig);
            TutorialBoardController.Instance.LockBoard(tutorialBoardConfig, applyDarkness, forceLockAll);
        }
        else
        {
            TutorialBoardController.Instance.LockTilesLayer(applyDarkness, forceLockAll);
        }
        // Tutorial finished
        tutorialFinished = true; 
    }

    #endregion Internal Methods

    #region IVoodooTutorialItem Members

    /// <summary>
    /// Play tutorial
    /// </summary>
    public override void PlayTutorial()
    {
        base.PlayTutorial();

        // Start logic chain neccesary to spawn, highlight and lock tutorial tiles
        StartCoroutine(LogicChain());
    }

    /// <summary>
    /// Is playing tutorial
    /// </summary>
    public override bool IsPlayingTutorial()
    {
        return !tutorialFinished;
    }

    #endregion IVoodooTutorialItem Members
}
