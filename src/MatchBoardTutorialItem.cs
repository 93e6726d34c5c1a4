using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;

public class MatchBoardTutorialItem : AbstractBoardTutorialItem
{
    #region Unity functions

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // Subscribed in Awake rather than PlayTutorial, so a game start that happens before the
        // item plays is still seen.
        Match3Logic.OnStartGame += HandleOnStartGame;
        Match3Logic.OnEndBoard += HandleOnEndBoard;

        isTutorialMatchDone = false;
    }

    /// <summary>
    /// Called when on destroy by MonoBehaviour.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        TutorialBoardController.OnMatchDone -= HandleOnMatchDone;

        Match3Logic.OnStartGame -= HandleOnStartGame;
        Match3Logic.OnEndBoard -= HandleOnEndBoard;

        // Stop any coroutine on any escenario top case:  NEXT tutorial item !!
        StopAllCoroutines();

        // If the board controller instance is valid
        if (TutorialBoardController.IsInstanceValid)
        {
            // Cleanup runs in order: the hand is removed, the board is unlocked, power-ups are
            // optionally locked, hints come back, then input is restored.
            TutorialBoardController.Instance.StopHelperHand(true);

            TutorialBoardController.Instance.UnLockBoard();

            if (lockPowerAfterMatch && TutorialGameUIController.IsInstanceValid)
            {
                TutorialGameUIController.Instance.DeactivateAllPowerUps();
            }

            if(Match3Manager.IsInstanceValid && Match3Manager.Instance.hintsController != null)
            {
				Match3Manager.Instance.hintsController.ShowHint(this, true);
            }

            TutorialBoardController.Instance.UnlockInput();
        }

        if (stopFullTutorial)
        {
            StopAllGroup();
        }
    }

    #endregion Unity functions

    #region Public Members

    /// <summary>
    /// Stop whole group flags.
    /// </summary>
    public bool stopFullTutorial = true;

    /// <summary>
    /// Powerups will be locked after tutorial match.
    /// </summary>
    public bool lockPowerAfterMatch;

    /// <summary>
    /// If <see cref="true"/> it will apply darkness on all tiles but tutorial tiles.
    /// </summary>
    public bool applyDarkness = true;

    /// <summary>
    /// If this flag is true, tutorial items will be highlighted before the board is stable.
    /// </summary>
    public bool highlightInvolvedTilesBeforeStableBoard = true;

    #endregion Public Members

    #region IVoodooTutorialItem Members

    /// <summary>
    /// Play tutorial
    /// </summary>
    public override void PlayTutorial()
    {
        base.PlayTutorial();

        // Stop possible hint from board if the player stay to long
		Match3Manager.Instance.hintsController.StopHintTiles(this, true);

        // Start logic chain neccesary to spawn, highlight and lock tutorial tiles
        StartCoroutine(LogicChain());
    }

    /// <summary>
    /// Is playing tutorial
    /// </summary>
    public override bool IsPlayingTutorial()
    {
        // Only a match reported by TutorialBoardController ends this item.
        return !isTutorialMatchDone;
    }

    #endregion IVoodooTutorialItem Members

    #region Variables 

    /// <summary>
    /// Match tutorial is done
    /// </summary>
    bool isTutorialMatchDone = false;

    /// <summary>
    /// The game has started
    /// </summary>
    bool startedGame = false;

    #endregion Variables 

    #region Internal Methods

    /// <summary>
    /// Main logic method.
    /// </summary>
    /// <returns><see cref="System.Collections.IEnumerator"/>.</returns>
    IEnumerator LogicChain()
    {        
        // Subscribed inside the coroutine; OnDestroy removes it even if the coroutine never ran.
        TutorialBoardController.OnMatchDone += HandleOnMatchDone;

        // Locks all input while the tutorial is executed
        TutorialBoardController.Instance.LockInput();

        // Highlight all tiles involved in the tutorial match
        if (highlightInvolvedTilesBeforeStableBoard)
        {
            TutorialBoardController.Instance.HighlightInvolvedTiles(tutorialBoardConfig);
        }

        // Check for a full stable board
        while (!Match3Manager.Instance.logic.IsBoardStable)
        {
            yield return null;
        }
        
        // Spawn and protect tiles, to ensure that there is no matched on starting board        
        TutorialBoardController.Instance.SpawnAndProtectTutorialMatch(tutorialBoardConfig);

        // Lock the board except the tiles involved in the tutorial match
        TutorialBoardController.Instance.LockBoard(tutorialBoardConfig, applyDarkness);

        // Desactivate highlight
        TutorialBoardController.Instance.UnlockInvolvedTiles(tutorialBoardConfig);

        // Wait until game has started
        while (!startedGame)
        {
            yield return null;
        }

        TutorialBoardController.Instance.LaunchMatchHelperHand(tutorialBoardConfig);  

		StartCoroutine(TutorialBoardController.Instance.HintMatch(tutorialBoardConfig));

        // Unlocks input so the player can do the hint swipe
        TutorialBoardController.Instance.UnlockInput();
    }

    #endregion Internal Methods

    #region Control Methods

    /// <summary>
    /// Stop all tutorials in iteration
    /// </summary>
    void StopAllGroup ()
    {
        TutorialsManager controller = GetTutorialManager();
        if (controller != null)
        {
            controller.StopTutorialItem(ItemId);
        }
    }

    #endregion Control Methods

    #region Match Control

    /// <summary>
    /// Called when match tile.
    /// </summary>
    void HandleOnMatchDone ()
    {		
        isTutorialMatchDone = true;
    }

    /// <summary>
    /// Called when start game.
    /// </summary>
    void HandleOnStartGame (int boardNumber)
    {
        startedGame = true;
    }
    
    /// <summary>
    /// Called when end board.
    /// </summary>
    void HandleOnEndBoard ()
    {
        startedGame = false;
    }

    #endregion Match Control
}
