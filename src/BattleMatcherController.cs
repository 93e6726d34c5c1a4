/*
 * Drives an AI opponent's turn on a match-3 battle board: it finds every possible swap, scores and
 * buckets the candidates, picks one using chance settings and difficulty, then plays the swap with
 * an animated hand. InitComponent reads the opponent key from the active board's battle win
 * condition, then starts SpawnHand, which builds the hand, loads its sprite by that key and hides
 * it. Each DoAction runs LogicChain, which waits for a stable board with at least one swap, asks
 * AIMatchPriorityChooser for a choice, runs EnemyMove and then calls FinishAction. A counter of
 * consecutive actions, reset when the turn passes to the player, limits how often matches of four
 * or more tiles get their own bucket.
 */
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Utils;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;

public class BattleMatcherController : BattleController
{
    //Variables a setear desde el inspector
    [Space(5)]
    [Header("BattleActorMatcher properties")]
    [Tooltip("Difficultad de la IA (Cuanto mas alta mejores matches hara)")] [Range(0, 100)]
    public float difficulty = 100;
    /// <summary>
    /// Percent chance, per choice, of drawing from the bucket of matches with four or more tiles
    /// when that bucket is not empty; 30 means a roll above 70 out of 100.
    /// </summary>
    [Tooltip("La posibilidad de que los matches que escoga creen un trigger tile")] [Range(0, 100)]
    public float chanceToCreateTrigger;
    /// <summary>
    /// Checked against consecutiveActionsCounter, so with a limit of 2 only the first two actions
    /// since the player's last turn can put four-tile matches in their own bucket.
    /// </summary>
    [Tooltip("Numero de turnos consecutivos en los que el enemigo podra crear triggers manualmente (si es -1 no tiene limite)")]
    public int consecutiveTurnsEnemyCanCreateTriggers = -1;
    /// <summary>
    /// Percent chance of drawing from matches that hold a TriggerTile; it is rolled only when the
    /// four-or-more bucket was not chosen.
    /// </summary>
    [Range(0, 100)]
    public float chanceToIncludeTriggers;
    [Tooltip("Prefab de la mano enemiga")]
    public GameObject enemyHandPrefab;
    /// <summary>
    /// Only the clip's length is read, as the wait after the "Entry" trigger in EnemyMove.
    /// </summary>
    [Tooltip("Animacion de entrada para coger su duracion por codigo")]
    public AnimationClip entryClip;
    [Tooltip("Animacion de salida para coger su duracion por codigo")]
    public AnimationClip exitClip;

    //Variables
    string enemyKey;

    //Instancias
    GameObject enemyHand;
    /// <summary>
    /// Set at the end of SpawnHand; EnemyMove uses it and enemyHand, so a move needs that coroutine
    /// to have finished.
    /// </summary>
    Animator enemyHandAnimator;

    //Contadores
    int consecutiveActionsCounter;

    //Actions
    public static Action<AbstractTile> OnEnemyMoved;

    /// <summary>
    /// Unsubscribes the turn handler and stops any coroutine still running on this controller.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        OnTurnChanged -= HandleOnTurnChanged;
        StopAllCoroutines();
    }

    public override void InitComponent()
    {
        base.InitComponent();

        // Starts the streak count fresh for this board.
        consecutiveActionsCounter = 0;

        // The handler resets consecutiveActionsCounter on each player turn, so the count covers
        // only the opponent's actions in a row.
        OnTurnChanged += HandleOnTurnChanged;

        if (Singleton<Match3Manager>.IsInstanceValid)
        {
            // Takes the key of the first SWBattleModeWinCondition found; if there is none,
            // enemyKey keeps its previous value.
            foreach (AbstractWinCondition aux in Singleton<Match3Manager>.Instance.ActiveBoard.winCondition.GetWinConditions())
            {
                if (aux is SWBattleModeWinCondition)
                {
                    enemyKey = (aux as SWBattleModeWinCondition).player02Key;
                    break;
                }
            }
        }
        else
        {
            Debug.LogError("Couldn't init BattleActorMatcher correctly");
        }

        // Runs after enemyKey is set, because SpawnHand builds the sprite name from it.
        StartCoroutine(SpawnHand());
    }

    public override void DoAction()
    {
        if (Singleton<Match3Manager>.IsInstanceValid)
        {
            StartCoroutine(LogicChain());
        }
        else
        {
            Debug.LogError("Couldn't DoAction, bad logic expected");
        }
    }

    public override void CancelAction()
    {
        base.CancelAction();
        // Stops LogicChain and EnemyMove part-way, so the counter increment and FinishAction at
        // the end of LogicChain are skipped.
        StopAllCoroutines();
    }

    void HandleOnTurnChanged(TurnStates turn)
    {
        if(turn == TurnStates.playerTurn)
        {
            consecutiveActionsCounter = 0;
        }
    }

    IEnumerator LogicChain()
    {
        PossibleMatch enemyPossibleMatch = null;
        // Pause inherited from the base controller, taken before any search.
        yield return new WaitForSeconds(delayBeforeAction);

        // Polls once per frame until a match is chosen; a search happens only while the board is
        // stable.
        while (enemyPossibleMatch == null)
        {
            if (Singleton<Match3Manager>.Instance.logic.IsBoardStable)
            {
                List<PossibleMatch> possibleMatches = GetAllPossibleMatches();
                // Waits frame by frame while the board stays stable but has no swap; if the board
                // turns unstable, this loop exits and the outer loop retries on a later frame.
                while (Singleton<Match3Manager>.Instance.logic.IsBoardStable && (possibleMatches == null || possibleMatches.Count == 0))
                {
                    yield return null;
                    possibleMatches = GetAllPossibleMatches();
                }
                    
                // A null or empty result leaves enemyPossibleMatch null, so the outer loop waits a
                // frame and tries again.
                List<PossibleMatch> currentMatches = GetAllPossibleMatches();
                if (currentMatches != null && currentMatches.Count > 0)
                    enemyPossibleMatch = AIMatchPriorityChooser(currentMatches);
            }
            
            yield return null;
        }

        yield return StartCoroutine(EnemyMove(enemyPossibleMatch));

        // Counted only after the move has finished.
        consecutiveActionsCounter++;
        FinishAction();
    }

    List<PossibleMatch> GetAllPossibleMatches()
    {
        // Returns a pooled list filled by FindPossibleMatches, or null when the manager or its
        // matches controller is missing; LogicChain treats null like an empty list.
        if (Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.matchesController != null)
        {
            List<PossibleMatch> possibleMatches = GenericListPool<PossibleMatch>.GetList();
            Singleton<Match3Manager>.Instance.matchesController.FindPossibleMatches(ref possibleMatches, true);
                
            return possibleMatches;
        }
        else
        {
            Debug.LogError("Couldn't get possible matches, bad logic expected");
            return null;
        }
    }

    IEnumerator EnemyMove(PossibleMatch matchToDo)
    {
        AbstractTile srcTile = null;
        AbstractBoardPiece dstPiece = null;
        TileMoveDirection dir = TileMoveDirection.Count;

        srcTile = matchToDo.toMoveTile;

        // Maps the match's direction to the neighbouring board piece and the swap direction:
        // dstPiece is where the hand travels and dir is what TryToMoveTile receives.
        switch (matchToDo.directionToMove)
        {
            case DirectionToMoveTile.Up:
                dstPiece = ((Match3BoardPiece)srcTile.BoardPiece).Top;
                dir = TileMoveDirection.Top;
                break;
            case DirectionToMoveTile.Right:
                dstPiece = ((Match3BoardPiece)srcTile.BoardPiece).Right;
                dir = TileMoveDirection.Right;
                break;
            case DirectionToMoveTile.Down:
                dstPiece = ((Match3BoardPiece)srcTile.BoardPiece).Bottom;
                dir = TileMoveDirection.Bottom;
                break;
            case DirectionToMoveTile.Left:
                dstPiece = ((Match3BoardPiece)srcTile.BoardPiece).Left;
                dir = TileMoveDirection.Left;
                break;
        }

        enemyHand.SetActive(true);

        // The hand starts at the source tile's model position.
        enemyHand.transform.position = srcTile.tileModelTransform.position;

        enemyHandAnimator.SetTrigger("Entry");

        // Waits for the entry clip before the hand or the tile moves.
        yield return new WaitForSeconds(entryClip.length);

        // The hand tween and the wait below both use TileSwitchAnimDuration, so the hand reaches
        // the destination when the swap time ends.
        enemyHand.transform.DOMove(dstPiece.transform.position, Singleton<Match3Manager>.Instance.boardAnimations.TileSwitchAnimDuration)
            .SetEase(Ease.InSine);
            
        Singleton<Match3Manager>.Instance.boardAnimations.SetOriginalAnimDuration();
        
        bool isTileMoved = Singleton<Match3Manager>.Instance.boardAnimations.TryToMoveTile(srcTile, dir);

        // OnEnemyMoved is raised only when the swap was accepted, and it carries the tile that was
        // moved.
        if (!isTileMoved)
            Debug.Log("TryToMoveTile is failing", Debug.Priority.ERROR);
        else if (OnEnemyMoved != null)
            OnEnemyMoved(srcTile);

        // Waits one swap duration before the exit animation, then hides the hand once the exit
        // clip's length has passed.
        yield return new WaitForSeconds(Singleton<Match3Manager>.Instance.boardAnimations.TileSwitchAnimDuration);

        enemyHandAnimator.SetTrigger("Exit");

        yield return new WaitForSeconds(exitClip.length);

        enemyHand.SetActive(false);
    }

    /// <summary>
    /// Scores each candidate, files it into one of four buckets, picks a bucket by chance rolls,
    /// sorts that bucket by score ascending and indexes it by difficulty.
    /// </summary>
    PossibleMatch AIMatchPriorityChooser(List<PossibleMatch> matchesCollection)
    {
        int possibleMatchValue = 0;
        int aiMatchNumber;
        bool isMathcholdingTrigger = false;
        PossibleMatch possibleMatch;
        List<PossibleMatchAndValue> orderedPossibleMatches = new List<PossibleMatchAndValue>();
        List<PossibleMatchAndValue> selectedPossibleMatches = new List<PossibleMatchAndValue>();

        List<PossibleMatchAndValue> matchesWithoutTriggers = new List<PossibleMatchAndValue>();
        List<PossibleMatchAndValue> matchesWithoutTriggersButNotWorst = new List<PossibleMatchAndValue>();
        List<PossibleMatchAndValue> matchesWithoutTriggersWorst = new List<PossibleMatchAndValue>();
        List<PossibleMatchAndValue> matchesWithTriggers = new List<PossibleMatchAndValue>();
        List<PossibleMatchAndValue> matchesWithoutTriggersThatCreatesTrigger = new List<PossibleMatchAndValue>();

        // Score and trigger flag are reset for each candidate.
        for(int i = 0; i < matchesCollection.Count;i++)
        {
            possibleMatch = matchesCollection[i];
            possibleMatchValue = 0;
            isMathcholdingTrigger = false;

            foreach (AbstractTile tile in possibleMatch.matcheableTiles)
            {
                // Tiles not on a BattleBoardPiece add nothing, not even their type bonus.
                if (!(tile.BoardPiece is BattleBoardPiece))
                    continue;

                // Ownership weights: player-owned +2, unowned +1, opponent-owned -1.
                if ((tile.BoardPiece as BattleBoardPiece).ownedBy == BattleBoardPiece.PieceOwnedBy.player)
                {
                    possibleMatchValue += 2;
                }
                else if ((tile.BoardPiece as BattleBoardPiece).ownedBy == BattleBoardPiece.PieceOwnedBy.enemy)
                {
                    possibleMatchValue -= 1;
                }
                else if ((tile.BoardPiece as BattleBoardPiece).ownedBy == BattleBoardPiece.PieceOwnedBy.none)
                {
                    possibleMatchValue += 1;
                }

                // Type bonuses add to the ownership weight: type 2 adds 20, type 5 adds 2,
                // otherwise a TriggerTile adds 10. For example a player-owned tile (+2), an
                // opponent-owned tile (-1) and an unowned type-2 tile (+1 +20) sum to 22.
                if (tile.tileType == 2)
                {
                    possibleMatchValue += 20;
                }
                else if (tile.tileType == 5)
                {
                    possibleMatchValue += 2;
                }
                else if(tile is TriggerTile)
                {
                    possibleMatchValue += 10;
                }

                // Checked apart from the bonus chain, so a TriggerTile of type 2 or 5 still marks
                // the match as holding a trigger.
                if(tile is TriggerTile)
                {
                    isMathcholdingTrigger = true;
                }
            }

            // Matches of four or more tiles go to their own bucket while the streak limit allows;
            // this runs before the trigger check, so such a match holding a trigger lands here and
            // not in matchesWithTriggers.
            if(possibleMatch.matcheableTiles.Count >= 4 && (consecutiveTurnsEnemyCanCreateTriggers == -1 || consecutiveActionsCounter < consecutiveTurnsEnemyCanCreateTriggers))
            {
                matchesWithoutTriggersThatCreatesTrigger.Add(new PossibleMatchAndValue(possibleMatch, possibleMatchValue));
                continue;
            }

            // A match reaching this point with four or more tiles and no trigger is placed in none
            // of the buckets.
            if(isMathcholdingTrigger)
            {
                matchesWithTriggers.Add(new PossibleMatchAndValue(possibleMatch, possibleMatchValue));
            }
            else if (possibleMatch.matcheableTiles.Count <= 3 )
            {
                // For matches of three or fewer tiles, a positive score goes to the not-worst
                // bucket and zero or less to the worst.
                if(possibleMatchValue > 0)
                    matchesWithoutTriggersButNotWorst.Add(new PossibleMatchAndValue(possibleMatch, possibleMatchValue));
                else
                    matchesWithoutTriggersWorst.Add(new PossibleMatchAndValue(possibleMatch, possibleMatchValue));

            }
        }

        //Luego escogemos de que empaquetado vamos a coger el random
        if (UnityEngine.Random.Range(0f, 100f) > (100 - chanceToCreateTrigger) && matchesWithoutTriggersThatCreatesTrigger.Count > 0)
        {
            // Bucket order: four-or-more by chanceToCreateTrigger, then trigger-holding by
            // chanceToIncludeTriggers with a fresh roll, then positive-score, then the worst
            // bucket, which may be empty. Each roll compares Random.Range(0, 100) with 100 minus
            // the chance, so a chance of 0 never passes and 100 almost always does.
            selectedPossibleMatches = matchesWithoutTriggersThatCreatesTrigger;
        }
        else if (UnityEngine.Random.Range(0f, 100f) > (100 - chanceToIncludeTriggers) && matchesWithTriggers.Count > 0)
        {
            selectedPossibleMatches = matchesWithTriggers;
        }
        else if (matchesWithoutTriggersButNotWorst.Count != 0)
        {
            selectedPossibleMatches = matchesWithoutTriggersButNotWorst;
        }
        else
        {
            selectedPossibleMatches = matchesWithoutTriggersWorst;
        }

        //Ordenamos la seleccion de matches segun su valor
        foreach(PossibleMatchAndValue possibleMatches in selectedPossibleMatches)
        {
            // Insertion sort ascending by AIValue, where an equal value goes before the existing
            // one: values 5, 3, 5 become 3, 5, 5 with the later 5 first.
            if (orderedPossibleMatches.Count < 1)
                orderedPossibleMatches.Add(possibleMatches);
            else
            {
                for(int i = 0; i < orderedPossibleMatches.Count; i++)
                {
                    if(possibleMatches.AIValue <= orderedPossibleMatches[i].AIValue)
                    {
                        orderedPossibleMatches.Insert(i, possibleMatches);
                        break;
                    }
                    else if(i == orderedPossibleMatches.Count - 1)
                    {
                        orderedPossibleMatches.Add(possibleMatches);
                        break;
                    }
                }
            }
        }

        //Si solo hay 1 no hace falta hacer ninguna comprovacion, la dificultad solo importa cuando la seleccion de matches es amplia.
        if (orderedPossibleMatches.Count == 1)
        {
            aiMatchNumber = 0;
        }
        else
        {
            // Scales difficulty over the sorted indices: with 5 candidates, difficulty 50 gives
            // floor(0.5 * 4) = 2, the middle; 100 gives 4, the highest score; 0 gives index 0.
            aiMatchNumber = Mathf.FloorToInt((difficulty / 100) * (orderedPossibleMatches.Count-1));
        }
        
        if(orderedPossibleMatches.Count == 0)
        {
            Debug.LogError("Priority match chooser failed, random match used");
            // An empty chosen bucket falls back to a uniformly random match from the full input
            // list.
            return matchesCollection[UnityEngine.Random.Range(0, matchesCollection.Count)];
        }
        else
        {
            return orderedPossibleMatches[aiMatchNumber].possibleMatch;
        }
    }

    IEnumerator SpawnHand()
    {
        enemyHand = Instantiate(enemyHandPrefab);
        // The atlas bundle path is built from the current chapter name in lower case.
        String bundle = "textures/atlas/portrait/" + Singleton<BlackBoard>.Instance.chapterName.ToLower();
        SpriteRenderer handSpriteRenderer = enemyHand.transform.GetComponentInChildren<SpriteRenderer>();
        // When the atlas is excluded from bundles, the else branch loads it from Resources
        // instead.
        if (!Singleton<DordaTo>.Instance.configuration.assetBundles.IsAtlasExcluded(bundle))
        {
            // Polls every 0.1 s until the manifest is downloaded, unless bundles are simulated in
            // the editor.
            while (!Singleton<GalsaTec>.Instance.ManifestDownloaded && !GalsaTec.SimulateAssetBundleInEditor)
            {
                yield return new WaitForSeconds(0.1f);
            }

            // On a restart the atlas is loaded synchronously; otherwise it is loaded
            // asynchronously and the sprite is set in the callback. Every branch looks up the
            // sprite named by enemyKey followed by "Hand".
            if (Singleton<BlackBoard>.Instance.isRestart)
            {
                handSpriteRenderer.sprite = Singleton<GalsaTec>.Instance.LoadAsset<GameObject>(bundle, "PortraitAtlas").GetComponent<PortraitAtlasLoader>().GetPortraitSpriteFromAtlas(Singleton<DordaTo>.Instance.configuration.settings.GetSpriteNameFromKey(this.enemyKey + "Hand"));
            }
            else
            {
                yield return Singleton<RenneZoUtils>.Instance.WaitGetAssetFromBundleAsync<GameObject>(bundle, "PortraitAtlas",
                                 (GameObject obj) =>
                                 {
                                     handSpriteRenderer.sprite = obj.GetComponent<PortraitAtlasLoader>().GetPortraitSpriteFromAtlas(Singleton<DordaTo>.Instance.configuration.settings.GetSpriteNameFromKey(this.enemyKey + "Hand"));
                                 });
            }
        }
        else
        {
            handSpriteRenderer.sprite = (Resources.Load("PortraitAtlas") as GameObject).GetComponent<PortraitAtlasLoader>().GetPortraitSpriteFromAtlas(Singleton<DordaTo>.Instance.configuration.settings.GetSpriteNameFromKey(this.enemyKey + "Hand"));
        }

        // The hand is parented under the manager's fx pool when one exists; otherwise it stays at
        // the scene root.
        if ( Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.fxPool != null)
            enemyHand.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
        else
            Debug.LogError("Failed to set hand parent");

        enemyHandAnimator = enemyHand.GetComponent<Animator>();

        // Stays hidden until EnemyMove shows it for a move.
        enemyHand.SetActive(false);
    }
}

/// <summary>
/// Pairs a candidate match with the score AIMatchPriorityChooser gave it, so a bucket can be sorted
/// by score.
/// </summary>
public class PossibleMatchAndValue{
    public PossibleMatch possibleMatch;
    public int AIValue;

    public PossibleMatchAndValue(PossibleMatch _possibleMatch, int _AIValue)
    {
        possibleMatch = _possibleMatch;
        AIValue = _AIValue;
    }
}
