/*
 * Plays the merge animation for a matched line of pipe tiles. Each tile's sprite is copied onto a
 * child sprite, and the copies are lined up, popped apart, snapped together with sparks and a
 * squash, turned to suit the screen orientation, flown to the turns indicator and then destroyed.
 * InitializeEffect is the entry point: it may split a match covering both a row and a column into
 * a second instance, raises OnPipesMatch, sorts the tiles, fills the child sprites and starts
 * LogicChain, which runs every stage in sequence. All stages share the sorted pipesMatch list, the
 * fakePipes array (entry i shows sorted tile i), pipesInEffect and effectOrientation. Destroying
 * the object raises OnPipeEffectFinished with the final pipe count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;
using DG.Tweening;
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Renderers;
using ObnoNex.Game.Match3Engine.GameFlow;

/// <summary>
/// Each instance handles one straight line of pipes and destroys itself at the end of LogicChain. A
/// cross-shaped match ends up as two instances: the one given the whole match, and the one it
/// spawns for the other line.
/// </summary>
public class PipeEffect : MonoBehaviour
{
	/// <summary>
	/// Static, so subscribers hear from every instance. It is raised inside InitializeEffect after
	/// any split, so each instance reports only the tiles it keeps. The spawned second instance
	/// raises its own call, and that call comes before the spawning instance's.
	/// </summary>
	public static event System.Action<AbstractTile[]> OnPipesMatch;

	/// <summary>
	/// Raised from OnDestroy with pipesInEffect, the count left after any split. It fires whenever
	/// the component is destroyed, not only when LogicChain reaches FinishEffectLogic.
	/// </summary>
	public static event System.Action<int> OnPipeEffectFinished;

    [Header("Children GameObjects")]
    public GameObject[] fakePipes;

    [Header("Prefabs")]
    public GameObject pipeEffectPrefab;
    /// <summary>
    /// Spawned once per joint between neighbouring pipes by SpawnParticles, parented to a pipe's
    /// first child.
    /// </summary>
    public GameObject sparksParticles;

    [Header("Sounds")]
    public AudioClip pipeSound;
    public AudioClip pipeCollideSound;

    /// <summary>
    /// Chosen by SetOrientation. It decides whether OrderMatch sorts by column or by row, whether
    /// tweens move along x or y, and whether the pipes get turned.
    /// </summary>
    public enum PipeOrientation
    {
        Horizontal,
        Vertical
    }

    public enum PipeDir
    {
        LeftToRight,
        RightToLeft,
        TopToBot,
        BotToTop,
        Static
    }

    /// <summary>
    /// InitializeEffect first assigns the caller's own list object, so the Remove calls in
    /// SplitEffectInTwoEffectsIfNeeded shrink the caller's list too. OrderMatch then replaces it
    /// with a new sorted list.
    /// </summary>
    List<AbstractTile> pipesMatch;
    /// <summary>
    /// Sized to fakePipes.Length in Awake. InitializeSprites fills only the first pipesMatch.Count
    /// entries and leaves the rest null, so only those indices may be read.
    /// </summary>
    SpriteRenderer[] spriteRenderers;
    /// <summary>
    /// Starts as the match size and is lowered by one for each tile handed to the second instance.
    /// The switches in InitializeSprites, AnimateAssembly and AnimateSquashPipe branch on it, and
    /// OnDestroy reports it.
    /// </summary>
    int pipesInEffect;
    PipeOrientation effectOrientation;
    /// <summary>
    /// Set true only on the instance that spawned effectB; the spawned instance keeps false unless
    /// its own list splits again.
    /// </summary>
    bool needsDoubleEffectSeparation;
    /// <summary>
    /// The second instance created for a split match; only SeparateDoubleEffectPositionsIfNeeded
    /// reads it.
    /// </summary>
    GameObject effectB;
    /// <summary>
    /// Distances are in local units and times in seconds. Awake assigns them, and because they are
    /// private and not marked SerializeField, Unity does not expose them in the inspector.
    /// </summary>
    float doubleEffectSeparationValue, initialGapValue, scaleUpValue, stepOutGapValue,
              stepInGapValue, extraStepInIfSquased, extraStepInForSquaser, strechValue, 
              expandValue, doubleEffectSeparationTime, individualRotateTime, initialStepOutTime,
              scaleUpTime, waitTimeAfterPopOut, stepOutTime, stepInTime, squashTime, waitTimeAfterJoined,
              fullPipeRotateTime, travelAwayFromUiTime, travelToUiTime;

    /// <summary>
    /// Allocates the per-instance state InitializeEffect relies on. For an instance made by
    /// SpawnPipeEffect, Instantiate runs Awake on an active prefab before InitializeEffect is
    /// called on it.
    /// </summary>
    private void Awake()
    {
        spriteRenderers  = new SpriteRenderer[fakePipes.Length];
        pipesMatch = new List<AbstractTile>();
        needsDoubleEffectSeparation = false;

        InitiailizeAnimationValuesAndTimes();
    }

    /// <summary>
    /// Reports the final pipe count to listeners and stops any stage coroutine still running. The
    /// same path runs for the normal end in FinishEffectLogic and for any earlier destruction.
    /// </summary>
    private void OnDestroy()
    {
        if (OnPipeEffectFinished != null)
            OnPipeEffectFinished(pipesInEffect);

        StopAllCoroutines();
    }

    /// <summary>
    /// Fixed tuning for the assembly. As a sample, a two-pipe horizontal line moves each pipe 0.2
    /// outward, then 0.375 further out, then 0.525 back in, a nominal net of 0.05 outward.
    /// </summary>
    void InitiailizeAnimationValuesAndTimes()
    {
        doubleEffectSeparationValue = 0.8f;
        initialGapValue = 0.4f;
        scaleUpValue = 0.9375f;
        stepOutGapValue = 0.75f;
        stepInGapValue = 1.05f;
        extraStepInIfSquased = 0.08f;
        extraStepInForSquaser = 0.095f;
        strechValue = 0.15f;
        expandValue = 0.15f;

        doubleEffectSeparationTime = 0.5f;
        individualRotateTime = 0.5f;
        initialStepOutTime = 0.25f;
        scaleUpTime = 0.5f;
        waitTimeAfterPopOut = 0.15f;
        stepOutTime = 0.083f;
        stepInTime = 0.05f;
        squashTime = 0.1f;
        waitTimeAfterJoined = 0.5f;
        fullPipeRotateTime = 0.3f;
        travelAwayFromUiTime = 0.125f;
        travelToUiTime = 0.375f;
    }

    /// <summary>
    /// The order of steps matters. The split must come first so OnPipesMatch and the later steps
    /// see only this instance's straight line. SetOrientation must precede OrderMatch, which sorts
    /// along that axis. OrderMatch must precede InitializeSprites so fakePipes[i] follows board
    /// order.
    /// </summary>
    public void InitializeEffect(List<AbstractTile> match)
    {
        // Reparents to the board's effects container. The effect's world position is set later by
        // OrderMatch, and the child sprites are then placed in world space, so the parent's
        // placement does not offset them.
        transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);

        pipesMatch = match;
        pipesInEffect = pipesMatch.Count;

        // May instantiate a second PipeEffect and call InitializeEffect on it straight away. That
        // instance is fully set up and centred on its own tiles before this one reaches
        // SeparateDoubleEffectPositionsIfNeeded, which reads its position.
        SplitEffectInTwoEffectsIfNeeded();

        // Passes a snapshot array of the tiles this instance kept, still in the caller's order
        // because OrderMatch has not run yet.
        if (OnPipesMatch != null)
            OnPipesMatch(pipesMatch.ToArray());

        SetOrientation();
        OrderMatch();
        InitializeSprites();

        StartCoroutine(LogicChain());
    }

    /// <summary>
    /// Turns the first pipesMatch.Count fake pipes into copies of the matched tiles: same sprite,
    /// world position, rotation and world scale, drawn on the TileParticles sorting layer. Every
    /// matched tile's renderer component must be a PipeRenderer for the copy to work.
    /// </summary>
    void InitializeSprites()
    {
        // With an empty match the method returns before hiding anything, so the fake pipes keep
        // the state the prefab gave them.
        if (pipesMatch.Count <= 0)
            return;

        System.Array.Clear(spriteRenderers, 0, spriteRenderers.Length);
        PipeRenderer[] pipeRenderers = new PipeRenderer[pipesMatch.Count];

        for (int i = 0; i < pipesMatch.Count; i++)
            pipeRenderers[i] = pipesMatch[i].tileGraphicController.GetRendererComponent() as PipeRenderer;

        // Hides every fake pipe first, then shows only as many as there are tiles. Extra entries
        // from the prefab stay hidden whatever state they were in.
        foreach (GameObject fakePipe in fakePipes)
            fakePipe.SetActive(false);

        for (int i = 0; i < pipeRenderers.Length; i++)
        {
            fakePipes[i].SetActive(true);
            spriteRenderers[i] = fakePipes[i].GetComponent<SpriteRenderer>();
            spriteRenderers[i].sprite = pipeRenderers[i].spriteRenderer.sprite;
            // Copies the tile's world position and adds Vector3.back, one unit toward negative z,
            // so the copy sits on a different depth from the real tile.
            spriteRenderers[i].transform.position = pipeRenderers[i].transform.position + Vector3.back;
            spriteRenderers[i].transform.rotation = pipeRenderers[i].transform.rotation;
            // Puts the tile's world scale into the copy's local scale.
            // MakeAllPipesHaveTheirNormalScale later compares these values to find the one tile of
            // a different size.
            spriteRenderers[i].transform.localScale = pipeRenderers[i].transform.lossyScale;
            spriteRenderers[i].sortingLayerName = "TileParticles";
        }

        // Lower indices draw in front, counting down to 5 at the last pipe; with four pipes the
        // orders are 8, 7, 6 and 5. Counts outside 2 to 5 keep whatever orders the prefab set.
        switch (pipesInEffect)
        {
            case 2:
                spriteRenderers[0].sortingOrder = 6;
                spriteRenderers[1].sortingOrder = 5;
                break;

            case 3:
                spriteRenderers[0].sortingOrder = 7;
                spriteRenderers[1].sortingOrder = 6;
                spriteRenderers[2].sortingOrder = 5;
                break;

            case 4:
                spriteRenderers[0].sortingOrder = 8;
                spriteRenderers[1].sortingOrder = 7;
                spriteRenderers[2].sortingOrder = 6;
                spriteRenderers[3].sortingOrder = 5;
                break;

            case 5:
                spriteRenderers[0].sortingOrder = 9;
                spriteRenderers[1].sortingOrder = 8;
                spriteRenderers[2].sortingOrder = 7;
                spriteRenderers[3].sortingOrder = 6;
                spriteRenderers[4].sortingOrder = 5;
                break;
        }
    }

    /// <summary>
    /// Returns the centre of the tiles' bounding box, not their mean position. For x positions 0, 1
    /// and 3 the result is 1.5, where the mean would be 1.33. The z value comes from the first
    /// tile, so the list must not be empty.
    /// </summary>
    Vector3 GetCentralPosition(List<AbstractTile> pipesMatch)
    {
        float minPipePosX = float.MaxValue, maxPipePosX = float.MinValue, 
              minPipePosY = float.MaxValue, maxPipePosY = float.MinValue;

        for (int i = 0; i < pipesMatch.Count; i++)
        {
            if (pipesMatch[i].transform.position.x > maxPipePosX)
                maxPipePosX = pipesMatch[i].transform.position.x;

            if (pipesMatch[i].transform.position.y > maxPipePosY)
                maxPipePosY = pipesMatch[i].transform.position.y;

            if (pipesMatch[i].transform.position.x < minPipePosX)
                minPipePosX = pipesMatch[i].transform.position.x;

            if (pipesMatch[i].transform.position.y < minPipePosY)
                minPipePosY = pipesMatch[i].transform.position.y;
        }

        float avgPosX = (minPipePosX + maxPipePosX) / 2f;
        float avgPosY = (minPipePosY + maxPipePosY) / 2f;

        return new Vector3(avgPosX, avgPosY, pipesMatch[0].transform.position.z);
    }

    /// <summary>
    /// Detects a match that spans a full row line and a full column line and moves one of the two
    /// lines into a new PipeEffect. This instance keeps the other line, and pipesMatch and
    /// pipesInEffect shrink to match.
    /// </summary>
    void SplitEffectInTwoEffectsIfNeeded()
    {
        bool pipeIsTransversal = false;

        List<AbstractTile> matchHorizontalEffectList = new List<AbstractTile>();
        List<AbstractTile> matchVerticalEffectList = new List<AbstractTile>();
        // For every tile, collects the tiles sharing its row and the tiles sharing its column,
        // keeping the largest row group and largest column group seen. The comparison is strict,
        // so on a tie the first group found wins.
        for (int i = 0; i < pipesMatch.Count; i++)
        {
            List<AbstractTile> horizontalEffectList = new List<AbstractTile>();
            List<AbstractTile> verticalEffectList = new List<AbstractTile>();
            foreach (AbstractTile pipe in pipesMatch)
            {
                if (pipe.BoardPiece.BoardPosition.row == pipesMatch[i].BoardPiece.BoardPosition.row && !horizontalEffectList.Contains(pipe))
                    horizontalEffectList.Add(pipe);

                if (pipe.BoardPiece.BoardPosition.col == pipesMatch[i].BoardPiece.BoardPosition.col && !verticalEffectList.Contains(pipe))
                    verticalEffectList.Add(pipe);
            }

            if (verticalEffectList.Count > matchVerticalEffectList.Count)
                matchVerticalEffectList = verticalEffectList;

            if (horizontalEffectList.Count > matchHorizontalEffectList.Count)
                matchHorizontalEffectList = horizontalEffectList;
        }

        // Splits only when one group has at least three tiles and the other at least two. In a
        // plain straight line the crossing group has a single tile, so no split happens.
        if ((matchVerticalEffectList.Count >= 2 && matchHorizontalEffectList.Count >= 3) || (matchVerticalEffectList.Count >= 3 && matchHorizontalEffectList.Count >= 2))
        {
            // Looks for a tile in both groups. Only the first one found is used, because of the
            // break below.
            foreach (AbstractTile pipe in matchHorizontalEffectList)
            {
                if (matchVerticalEffectList.Contains(pipe))
                {
                    bool foundPipeInTop = false, foundPipeInBottom = false;
                    // Checks whether the column group has tiles on both sides of the shared tile:
                    // one with a larger row number and one with a smaller one.
                    foreach (AbstractTile pipeOpp in matchVerticalEffectList)
                    {
                        if (pipe != pipeOpp)
                        {
                            if (pipe.BoardPiece.BoardPosition.row < pipeOpp.BoardPiece.BoardPosition.row && !foundPipeInTop)
                                foundPipeInTop = true;

                            if (pipe.BoardPiece.BoardPosition.row > pipeOpp.BoardPiece.BoardPosition.row && !foundPipeInBottom)
                                foundPipeInBottom = true;
                        }
                    }

                    // Example: row 3 holds columns 1 to 3 and column 2 holds rows 2 to 4, so the
                    // shared tile at row 3, column 2 has rows 2 and 4 on either side. That makes
                    // it transversal. In a T with the column group at rows 3 to 5 only, it is not.
                    if (foundPipeInTop && foundPipeInBottom)
                        pipeIsTransversal = true;

                    // The shared tile must belong to exactly one line. A transversal tile stays in
                    // the column line and leaves the row line; otherwise it stays in the row line
                    // and leaves the column line.
                    if (pipeIsTransversal)
                        matchHorizontalEffectList.Remove(pipe);
                    else
                        matchVerticalEffectList.Remove(pipe);

                    break;
                }
            }

            // Collects the tiles that leave this instance. If transversal, that is the row group
            // (the shared tile is already out of it) and this instance keeps the column. Otherwise
            // it is the column group minus the shared tile, and this instance keeps the row.
            List<int> indexList = new List<int>();
            List<AbstractTile> pipesToDestroyList = new List<AbstractTile>();
            for (int i = 0; i < pipesInEffect; i++)
            {
                if (pipeIsTransversal)
                {
                    if (matchHorizontalEffectList.Contains(pipesMatch[i]) && !matchVerticalEffectList.Contains(pipesMatch[i]))
                    {
                        indexList.Add(i);
                        pipesToDestroyList.Add(pipesMatch[i]);
                    }
                }
                else
                {
                    if (matchVerticalEffectList.Contains(pipesMatch[i]) && !matchHorizontalEffectList.Contains(pipesMatch[i]))
                    {
                        indexList.Add(i);
                        pipesToDestroyList.Add(pipesMatch[i]);
                    }
                }
            }

            // Lowers pipesInEffect once per leaving tile. InitializeSprites later hides and
            // re-shows the fake pipes according to the final count.
            foreach (int i in indexList)
            {
                fakePipes[i].SetActive(false);
                pipesInEffect -= 1;
            }

            // Removes the leaving tiles by reference from pipesMatch, which here is still the list
            // the caller passed in.
            foreach (AbstractTile pipe in pipesToDestroyList)
                pipesMatch.Remove(pipe);

            // The leaving line goes to a new instance. In the transversal example above, that
            // instance gets columns 1 and 3 of row 3, two tiles that are not next to each other.
            if (pipeIsTransversal)
            {
                effectB = SpawnPipeEffect(matchHorizontalEffectList);
                needsDoubleEffectSeparation = true;
            }
            else
            {
                effectB = SpawnPipeEffect(matchVerticalEffectList);
                needsDoubleEffectSeparation = true;
            }
        }
    }

    /// <summary>
    /// Stable insertion sort by column for horizontal lines or row for vertical ones. Each tile is
    /// placed before the first already sorted tile with a strictly larger value, so ties keep their
    /// input order. Columns 5, 3, 4 build up as [5], then [3, 5], then [3, 4, 5].
    /// </summary>
    void OrderMatch()
    {
        AbstractTile currentPipe = null;
        List<AbstractTile> orderedPipesMatch = new List<AbstractTile>();

        for (int i = 0; i < pipesMatch.Count; i++)
        {
            currentPipe = pipesMatch[i];

            if (orderedPipesMatch.Count == 0)
                orderedPipesMatch.Add(currentPipe);
            else
            {
                bool pipeAdded = false;
                for (int j = 0; j < orderedPipesMatch.Count; j++)
                {
                    if (effectOrientation == PipeOrientation.Horizontal)
                    {
                        if (currentPipe.BoardPiece.BoardPosition.col < orderedPipesMatch[j].BoardPiece.BoardPosition.col)
                        {
                            orderedPipesMatch.Insert(j, currentPipe);
                            pipeAdded = true;
                            break;
                        }
                    }
                    else if (effectOrientation == PipeOrientation.Vertical)
                    {
                        if (currentPipe.BoardPiece.BoardPosition.row < orderedPipesMatch[j].BoardPiece.BoardPosition.row)
                        {
                            orderedPipesMatch.Insert(j, currentPipe);
                            pipeAdded = true;
                            break;
                        }
                    }
                }

                if (!pipeAdded)
                    orderedPipesMatch.Add(currentPipe);
            }
        }

        // The sorted copy replaces the caller's list, so later steps no longer touch the list
        // passed to InitializeEffect.
        pipesMatch = orderedPipesMatch;

        // The effect is centred after sorting and before the separation step, which measures from
        // this position.
        transform.position = GetCentralPosition(pipesMatch);

        SeparateDoubleEffectPositionsIfNeeded();
    }

    /// <summary>
    /// Pushes this instance and effectB apart along the line joining their centres. Without this,
    /// the two assemblies would overlap where they met at the shared tile.
    /// </summary>
    void SeparateDoubleEffectPositionsIfNeeded()
    {
        if (needsDoubleEffectSeparation)
        {
            Vector3 dir;
            // Direction from this centre to effectB's centre. If the centres coincide, Normalize
            // gives a zero vector and neither tween moves anything.
            dir = new Vector3((effectB.transform.position.x - transform.position.x), (effectB.transform.position.y - transform.position.y), (effectB.transform.position.z - transform.position.z));
            dir.Normalize();

            Vector3 separatedPosA;
            // Each instance moves 0.8 away from the other over 0.5 s, so their centres end 1.6
            // farther apart than they started.
            separatedPosA = transform.position - dir * doubleEffectSeparationValue;
            transform.DOMove(separatedPosA, doubleEffectSeparationTime).SetEase(Ease.InOutSine);

            Vector3 separatedPosB;
            separatedPosB = effectB.transform.position + dir * doubleEffectSeparationValue;
            effectB.transform.DOMove(separatedPosB, doubleEffectSeparationTime).SetEase(Ease.InOutSine);
        }
    }

    /// <summary>
    /// Every pass overwrites the result, so the last tile decides. The line is horizontal if that
    /// tile shares the first tile's row, otherwise vertical. A single-tile match counts as
    /// horizontal.
    /// </summary>
    void SetOrientation()
    {
        foreach (AbstractTile pipe in pipesMatch)
        {
            if (pipesMatch[0].BoardPiece.BoardPosition.row == pipe.BoardPiece.BoardPosition.row)
                effectOrientation = PipeOrientation.Horizontal;
            else
                effectOrientation = PipeOrientation.Vertical;
        }
    }

    /// <summary>
    /// Creates the second instance and runs its whole InitializeEffect synchronously, including its
    /// own split check, OnPipesMatch call and LogicChain start.
    /// </summary>
    GameObject SpawnPipeEffect(List<AbstractTile> pipesMatch)
    {
        GameObject effect = Instantiate(pipeEffectPrefab);
        PipeEffect pipeEffect = effect.GetComponent<PipeEffect>();
        pipeEffect.InitializeEffect(pipesMatch);
        return effect;
    }

    /// <summary>
    /// Runs the stages one after another, each waiting for the one before. FinishEffectLogic runs
    /// only if the chain gets this far.
    /// </summary>
    IEnumerator LogicChain()
    {
        yield return StartCoroutine(MakeAllPipesHaveTheirNormalScale());

        // Not waited on, so for vertical lines the 0.5 s turn of each pipe runs at the same time
        // as the scale-up and pop-out in AnimateAssembly.
        IndividualRotateIfNeeded();

        yield return StartCoroutine(AnimateAssembly());

		yield return StartCoroutine(FullPipeRotateIfNeeded());

        yield return StartCoroutine(ScaleMoveToUiAndDestroy());

        // Destroys the object, which triggers OnDestroy and the OnPipeEffectFinished event.
        FinishEffectLogic();
    }

    /// <summary>
    /// Finds the single fake pipe whose scale differs from its neighbours and tweens it back to a
    /// neighbour's scale over the board's tile-switch duration. The stages that follow then start
    /// from equal sizes.
    /// </summary>
    IEnumerator MakeAllPipesHaveTheirNormalScale()
    {
        GameObject toScaleDownPipe = null;
        Vector3 originalScale = Vector3.one;

        // With two pipes, the one with the larger x scale shrinks to the other's x scale.
        if (pipesInEffect == 2)
        {
            if (fakePipes[0].transform.localScale.x > fakePipes[1].transform.localScale.x)
            {
                toScaleDownPipe = fakePipes[0];
                originalScale = fakePipes[1].transform.localScale;
            }
            else
            {
                toScaleDownPipe = fakePipes[1];
                originalScale = fakePipes[0].transform.localScale;
            }
        }
        else
        {
            // With three or more, the first pipe whose scale differs from both comparison
            // neighbours is chosen. An end pipe compares with the next two pipes inward, and an
            // inner pipe with the pipes on either side. For scales 1, 1.2, 1, index 1 is chosen
            // and shrinks to 1. This branch needs at least three pipes.
            for (int i = 0; i < pipesInEffect; i++)
            {
                if (i == 0)
                {
                    if (fakePipes[i].transform.localScale != fakePipes[i + 1].transform.localScale && fakePipes[i].transform.localScale != fakePipes[i + 2].transform.localScale)
                    {
                        toScaleDownPipe = fakePipes[i];
                        originalScale = fakePipes[i + 1].transform.localScale;
                        break;
                    }
                }
                else if (i == pipesInEffect - 1)
                {
                    if (fakePipes[i].transform.localScale != fakePipes[i - 1].transform.localScale && fakePipes[i].transform.localScale != fakePipes[i - 2].transform.localScale)
                    {
                        toScaleDownPipe = fakePipes[i];
                        originalScale = fakePipes[i - 1].transform.localScale;
                        break;
                    }
                }
                else
                {
                    if (fakePipes[i].transform.localScale != fakePipes[i - 1].transform.localScale && fakePipes[i].transform.localScale != fakePipes[i + 1].transform.localScale)
                    {
                        toScaleDownPipe = fakePipes[i];
                        originalScale = fakePipes[i - 1].transform.localScale;
                        break;
                    }
                }
            }
        }

        // ScaleTo applies the neighbour's x value to all three axes. If no pipe differs, the stage
        // yields a single frame.
        if (toScaleDownPipe != null)
        {
            ScaleTo(toScaleDownPipe.transform, originalScale.x, Singleton<Match3Manager>.Instance.boardAnimations.TileSwitchAnimDuration, Ease.InOutSine);
            yield return new WaitForSeconds(Singleton<Match3Manager>.Instance.boardAnimations.TileSwitchAnimDuration);
        }
        else
            yield return null;
    }

    /// <summary>
    /// For a vertical line, turns each fake pipe 90 degrees the other way about z from its current
    /// angle, over 0.5 s. The loop covers every entry of fakePipes, hidden ones included.
    /// </summary>
    void IndividualRotateIfNeeded()
    {
        if (effectOrientation == PipeOrientation.Vertical)
        {
            foreach (GameObject fakePipe in fakePipes)
                RotateToMatch(fakePipe.transform, individualRotateTime, Ease.InOutSine);
        }
    }
	
	/// <summary>
	/// Turns the whole assembled pipe 90 degrees about z when its line runs across the screen's
	/// long side: vertical in landscape or horizontal in portrait. Any other screen orientation
	/// leaves it unturned. The 0.3 s wait happens either way.
	/// </summary>
	IEnumerator FullPipeRotateIfNeeded()
    {
        if ((effectOrientation == PipeOrientation.Vertical && (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight || Screen.orientation == ScreenOrientation.LandscapeRight)) ||
            (effectOrientation == PipeOrientation.Horizontal && (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)))
        {
            Vector3 targetRotation = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, transform.localEulerAngles.z + 90f);
            transform.DORotate(targetRotation, fullPipeRotateTime).SetEase(Ease.InOutSine);
        }

        yield return new WaitForSeconds(fullPipeRotateTime);
    }

    /// <summary>
    /// Nominal timing: a 0.5 s scale-up and pop-out plus a 0.15 s pause, 0.083 s stepping out, 0.05
    /// s stepping in, then 0.5 s for the joined pipe with its sparks and squash.
    /// </summary>
    IEnumerator AnimateAssembly()
    {
        // Every fake pipe, hidden ones included, scales to 0.9375 over 0.5 s, at the same time as
        // the pop-out.
        foreach (GameObject fakePipe in fakePipes)
            ScaleTo(fakePipe.transform, scaleUpValue, scaleUpTime, Ease.InOutSine);

        // Each phase builds its targets from the pipes' current local positions, so the moves add
        // up. This only holds if the previous tween has finished when the next phase reads the
        // position. Counts outside 2 to 5 skip straight to the sparks and squash.
        switch (pipesInEffect)
        {
            case 2:
                AnimateInitialDoublePipeAssembly();
                yield return new WaitForSeconds(scaleUpTime + waitTimeAfterPopOut);

                AnimateStepOutDoublePipeAssembly();
                yield return new WaitForSeconds(stepOutTime);

                AnimateStepInDoublePipeAssembly();
                yield return new WaitForSeconds(stepInTime);
                break;

            case 3:
                AnimateInitialTriplePipeAssembly();
                yield return new WaitForSeconds(scaleUpTime + waitTimeAfterPopOut);

                AnimateStepOutTriplePipeAssembly();
                yield return new WaitForSeconds(stepOutTime);

                AnimateStepInTriplePipeAssembly();
                yield return new WaitForSeconds(stepInTime);
                break;

            case 4:
                AnimateInitialQuadPipeAssembly();
                yield return new WaitForSeconds(scaleUpTime + waitTimeAfterPopOut);

                AnimateStepOutQuadPipeAssembly();
                yield return new WaitForSeconds(stepOutTime);

                AnimateStepInQuadPipeAssembly();
                yield return new WaitForSeconds(stepInTime);
                break;

            case 5:
                AnimateInitialPentaPipeAssembly();
                yield return new WaitForSeconds(scaleUpTime + waitTimeAfterPopOut);

                AnimateStepOutPentaPipeAssembly();
                yield return new WaitForSeconds(stepOutTime);

                AnimateStepInPentaPipeAssembly();
                yield return new WaitForSeconds(stepInTime);
                break;
        }

        // Sparks appear at the moment the pipes finish stepping in.
        SpawnParticles();

        // Started without waiting. The squash takes at most about 0.2 s, which fits inside the 0.5
        // s wait that follows.
        StartCoroutine(AnimateSquashPipe());

        yield return new WaitForSeconds(waitTimeAfterJoined);
    }

    /// <summary>
    /// Pushes the two pipes apart by half of initialGapValue each, 0.2 per pipe over 0.25 s. In a
    /// vertical line index 0, the lower row number, moves toward positive y.
    /// </summary>
    void AnimateInitialDoublePipeAssembly()
    {
        Vector3 targetPos;
        if (effectOrientation == PipeOrientation.Horizontal)
        {
            targetPos = new Vector3(fakePipes[0].transform.localPosition.x - initialGapValue / 2f, fakePipes[0].transform.localPosition.y, fakePipes[0].transform.localPosition.z);
            StepToTarget(fakePipes[0].transform, targetPos, initialStepOutTime, Ease.OutSine);

            targetPos = new Vector3(fakePipes[1].transform.localPosition.x + initialGapValue / 2f, fakePipes[1].transform.localPosition.y, fakePipes[1].transform.localPosition.z);
            StepToTarget(fakePipes[1].transform, targetPos, initialStepOutTime, Ease.OutSine);
        }
        else if (effectOrientation == PipeOrientation.Vertical)
        {
            targetPos = new Vector3(fakePipes[0].transform.localPosition.x, fakePipes[0].transform.localPosition.y + initialGapValue / 2f, fakePipes[0].transform.localPosition.z);
            StepToTarget(fakePipes[0].transform, targetPos, initialStepOutTime, Ease.OutSine);

            targetPos = new Vector3(fakePipes[1].transform.localPosition.x, fakePipes[1].transform.localPosition.y - initialGapValue / 2f, fakePipes[1].transform.localPosition.z);
            StepToTarget(fakePipes[1].transform, targetPos, initialStepOutTime, Ease.OutSine);
        }
    }

    /// <summary>
    /// Moves each pipe another stepOutGapValue / 2, 0.375, farther from the other.
    /// </summary>
    void AnimateStepOutDoublePipeAssembly()
    {
        Vector3 targetPos;
        if (effectOrientation == PipeOrientation.Horizontal)
        {
            targetPos = new Vector3(fakePipes[0].transform.localPosition.x - stepOutGapValue / 2f, fakePipes[0].transform.localPosition.y, fakePipes[0].transform.localPosition.z);
            StepToTarget(fakePipes[0].transform, targetPos, stepOutTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[1].transform.localPosition.x + stepOutGapValue / 2f, fakePipes[1].transform.localPosition.y, fakePipes[1].transform.localPosition.z);
            StepToTarget(fakePipes[1].transform, targetPos, stepOutTime, Ease.Linear);
        }
        else if (effectOrientation == PipeOrientation.Vertical)
        {
            targetPos = new Vector3(fakePipes[0].transform.localPosition.x, fakePipes[0].transform.localPosition.y + stepOutGapValue / 2f, fakePipes[0].transform.localPosition.z);
            StepToTarget(fakePipes[0].transform, targetPos, stepOutTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[1].transform.localPosition.x, fakePipes[1].transform.localPosition.y - stepOutGapValue / 2f, fakePipes[1].transform.localPosition.z);
            StepToTarget(fakePipes[1].transform, targetPos, stepOutTime, Ease.Linear);
        }
    }

    /// <summary>
    /// Brings each pipe back by stepInGapValue / 2, 0.525. Nominally that leaves each pipe 0.2 +
    /// 0.375 - 0.525 = 0.05 outward from where it started.
    /// </summary>
    void AnimateStepInDoublePipeAssembly()
    {
        Vector3 targetPos;
        if (effectOrientation == PipeOrientation.Horizontal)
        {
            targetPos = new Vector3(fakePipes[0].transform.localPosition.x + stepInGapValue / 2f, fakePipes[0].transform.localPosition.y, fakePipes[0].transform.localPosition.z);
            StepToTarget(fakePipes[0].transform, targetPos, stepInTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[1].transform.localPosition.x - stepInGapValue / 2f, fakePipes[1].transform.localPosition.y, fakePipes[1].transform.localPosition.z);
            StepToTarget(fakePipes[1].transform, targetPos, stepInTime, Ease.Linear);
        }
        else if (effectOrientation == PipeOrientation.Vertical)
        {
            targetPos = new Vector3(fakePipes[0].transform.localPosition.x, fakePipes[0].transform.localPosition.y - stepInGapValue / 2f, fakePipes[0].transform.localPosition.z);
            StepToTarget(fakePipes[0].transform, targetPos, stepInTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[1].transform.localPosition.x, fakePipes[1].transform.localPosition.y + stepInGapValue / 2f, fakePipes[1].transform.localPosition.z);
            StepToTarget(fakePipes[1].transform, targetPos, stepInTime, Ease.Linear);
        }
    }

    /// <summary>
    /// In a three-pipe line only the ends move, 0.4 outward each; the middle pipe at index 1 stays
    /// put.
    /// </summary>
    void AnimateInitialTriplePipeAssembly()
    {
        Vector3 targetPos;
        if (effectOrientation == PipeOrientation.Horizontal)
        {
            targetPos = new Vector3(fakePipes[0].transform.localPosition.x - initialGapValue, fakePipes[0].transform.localPosition.y, fakePipes[0].transform.localPosition.z);
            StepToTarget(fakePipes[0].transform, targetPos, initialStepOutTime, Ease.OutSine);

            targetPos = new Vector3(fakePipes[2].transform.localPosition.x + initialGapValue, fakePipes[2].transform.localPosition.y, fakePipes[2].transform.localPosition.z);
            StepToTarget(fakePipes[2].transform, targetPos, initialStepOutTime, Ease.OutSine);
        }
        else if (effectOrientation == PipeOrientation.Vertical)
        {
            targetPos = new Vector3(fakePipes[0].transform.localPosition.x, fakePipes[0].transform.localPosition.y + initialGapValue, fakePipes[0].transform.localPosition.z);
            StepToTarget(fakePipes[0].transform, targetPos, initialStepOutTime, Ease.OutSine);

            targetPos = new Vector3(fakePipes[2].transform.localPosition.x, fakePipes[2].transform.localPosition.y - initialGapValue, fakePipes[2].transform.localPosition.z);
            StepToTarget(fakePipes[2].transform, targetPos, initialStepOutTime, Ease.OutSine);
        }
    }

    /// <summary>
    /// The end pipes move a further 0.75 outward.
    /// </summary>
    void AnimateStepOutTriplePipeAssembly()
    {
        Vector3 targetPos;
        if (effectOrientation == PipeOrientation.Horizontal)
        {
            targetPos = new Vector3(fakePipes[0].transform.localPosition.x - stepOutGapValue, fakePipes[0].transform.localPosition.y, fakePipes[0].transform.localPosition.z);
            StepToTarget(fakePipes[0].transform, targetPos, stepOutTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[2].transform.localPosition.x + stepOutGapValue, fakePipes[2].transform.localPosition.y, fakePipes[2].transform.localPosition.z);
            StepToTarget(fakePipes[2].transform, targetPos, stepOutTime, Ease.Linear);
        }
        else if (effectOrientation == PipeOrientation.Vertical)
        {
            targetPos = new Vector3(fakePipes[0].transform.localPosition.x, fakePipes[0].transform.localPosition.y + stepOutGapValue, fakePipes[0].transform.localPosition.z);
            StepToTarget(fakePipes[0].transform, targetPos, stepOutTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[2].transform.localPosition.x, fakePipes[2].transform.localPosition.y - stepOutGapValue, fakePipes[2].transform.localPosition.z);
            StepToTarget(fakePipes[2].transform, targetPos, stepOutTime, Ease.Linear);
        }
    }

    /// <summary>
    /// The end pipes come back 1.05, ending nominally 0.4 + 0.75 - 1.05 = 0.1 outward.
    /// </summary>
    void AnimateStepInTriplePipeAssembly()
    {
        Vector3 targetPos;
        if (effectOrientation == PipeOrientation.Horizontal)
        {
            targetPos = new Vector3(fakePipes[0].transform.localPosition.x + stepInGapValue, fakePipes[0].transform.localPosition.y, fakePipes[0].transform.localPosition.z);
            StepToTarget(fakePipes[0].transform, targetPos, stepInTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[2].transform.localPosition.x - stepInGapValue, fakePipes[2].transform.localPosition.y, fakePipes[2].transform.localPosition.z);
            StepToTarget(fakePipes[2].transform, targetPos, stepInTime, Ease.Linear);
        }
        else if (effectOrientation == PipeOrientation.Vertical)
        {
            targetPos = new Vector3(fakePipes[0].transform.localPosition.x, fakePipes[0].transform.localPosition.y - stepInGapValue, fakePipes[0].transform.localPosition.z);
            StepToTarget(fakePipes[0].transform, targetPos, stepInTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[2].transform.localPosition.x, fakePipes[2].transform.localPosition.y + stepInGapValue, fakePipes[2].transform.localPosition.z);
            StepToTarget(fakePipes[2].transform, targetPos, stepInTime, Ease.Linear);
        }
    }

    /// <summary>
    /// The outer pipes move one and a half gaps (0.6) and the inner pipes half a gap (0.2), so the
    /// four keep even spacing about the centre.
    /// </summary>
    void AnimateInitialQuadPipeAssembly()
    {
        Vector3 targetPos;
        if (effectOrientation == PipeOrientation.Horizontal)
        {
            targetPos = new Vector3(fakePipes[0].transform.localPosition.x - (initialGapValue + initialGapValue / 2f), fakePipes[0].transform.localPosition.y, fakePipes[0].transform.localPosition.z);
            StepToTarget(fakePipes[0].transform, targetPos, initialStepOutTime, Ease.OutSine);

            targetPos = new Vector3(fakePipes[1].transform.localPosition.x - initialGapValue / 2f, fakePipes[1].transform.localPosition.y, fakePipes[1].transform.localPosition.z);
            StepToTarget(fakePipes[1].transform, targetPos, initialStepOutTime, Ease.OutSine);

            targetPos = new Vector3(fakePipes[2].transform.localPosition.x + initialGapValue / 2f, fakePipes[2].transform.localPosition.y, fakePipes[2].transform.localPosition.z);
            StepToTarget(fakePipes[2].transform, targetPos, initialStepOutTime, Ease.OutSine);

            targetPos = new Vector3(fakePipes[3].transform.localPosition.x + (initialGapValue + initialGapValue / 2f), fakePipes[3].transform.localPosition.y, fakePipes[3].transform.localPosition.z);
            StepToTarget(fakePipes[3].transform, targetPos, initialStepOutTime, Ease.OutSine);
        }
        else if (effectOrientation == PipeOrientation.Vertical)
        {
            targetPos = new Vector3(fakePipes[0].transform.localPosition.x, fakePipes[0].transform.localPosition.y + (initialGapValue + initialGapValue / 2f), fakePipes[0].transform.localPosition.z);
            StepToTarget(fakePipes[0].transform, targetPos, initialStepOutTime, Ease.OutSine);

            targetPos = new Vector3(fakePipes[1].transform.localPosition.x, fakePipes[1].transform.localPosition.y + initialGapValue / 2f, fakePipes[1].transform.localPosition.z);
            StepToTarget(fakePipes[1].transform, targetPos, initialStepOutTime, Ease.OutSine);

            targetPos = new Vector3(fakePipes[2].transform.localPosition.x, fakePipes[2].transform.localPosition.y - initialGapValue / 2f, fakePipes[2].transform.localPosition.z);
            StepToTarget(fakePipes[2].transform, targetPos, initialStepOutTime, Ease.OutSine);

            targetPos = new Vector3(fakePipes[3].transform.localPosition.x, fakePipes[3].transform.localPosition.y - (initialGapValue + initialGapValue / 2f), fakePipes[3].transform.localPosition.z);
            StepToTarget(fakePipes[3].transform, targetPos, initialStepOutTime, Ease.OutSine);
        }
    }

    /// <summary>
    /// Outer pipes move a further 1.125 and inner pipes 0.375, keeping the same 3 : 1 ratio.
    /// </summary>
    void AnimateStepOutQuadPipeAssembly()
    {
        Vector3 targetPos;
        if (effectOrientation == PipeOrientation.Horizontal)
        {
            targetPos = new Vector3(fakePipes[0].transform.localPosition.x - (stepOutGapValue + stepOutGapValue / 2f), fakePipes[0].transform.localPosition.y, fakePipes[0].transform.localPosition.z);
            StepToTarget(fakePipes[0].transform, targetPos, stepOutTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[1].transform.localPosition.x - stepOutGapValue / 2f, fakePipes[1].transform.localPosition.y, fakePipes[1].transform.localPosition.z);
            StepToTarget(fakePipes[1].transform, targetPos, stepOutTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[2].transform.localPosition.x + stepOutGapValue / 2f, fakePipes[2].transform.localPosition.y, fakePipes[2].transform.localPosition.z);
            StepToTarget(fakePipes[2].transform, targetPos, stepOutTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[3].transform.localPosition.x + (stepOutGapValue + stepOutGapValue / 2f), fakePipes[3].transform.localPosition.y, fakePipes[3].transform.localPosition.z);
            StepToTarget(fakePipes[3].transform, targetPos, stepOutTime, Ease.Linear);
        }
        else if (effectOrientation == PipeOrientation.Vertical)
        {
            targetPos = new Vector3(fakePipes[0].transform.localPosition.x, fakePipes[0].transform.localPosition.y + (stepOutGapValue + stepOutGapValue / 2f), fakePipes[0].transform.localPosition.z);
            StepToTarget(fakePipes[0].transform, targetPos, stepOutTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[1].transform.localPosition.x, fakePipes[1].transform.localPosition.y + stepOutGapValue / 2f, fakePipes[1].transform.localPosition.z);
            StepToTarget(fakePipes[1].transform, targetPos, stepOutTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[2].transform.localPosition.x, fakePipes[2].transform.localPosition.y - stepOutGapValue / 2f, fakePipes[2].transform.localPosition.z);
            StepToTarget(fakePipes[2].transform, targetPos, stepOutTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[3].transform.localPosition.x, fakePipes[3].transform.localPosition.y - (stepOutGapValue + stepOutGapValue / 2f), fakePipes[3].transform.localPosition.z);
            StepToTarget(fakePipes[3].transform, targetPos, stepOutTime, Ease.Linear);
        }
    }

    /// <summary>
    /// Outer pipes come back 1.575 and inner pipes 0.525, ending nominally 0.15 and 0.05 outward.
    /// </summary>
    void AnimateStepInQuadPipeAssembly()
    {
        Vector3 targetPos;
        if (effectOrientation == PipeOrientation.Horizontal)
        {
            targetPos = new Vector3(fakePipes[0].transform.localPosition.x + stepInGapValue + stepInGapValue / 2f, fakePipes[0].transform.localPosition.y, fakePipes[0].transform.localPosition.z);
            StepToTarget(fakePipes[0].transform, targetPos, stepInTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[1].transform.localPosition.x + stepInGapValue / 2f, fakePipes[1].transform.localPosition.y, fakePipes[1].transform.localPosition.z);
            StepToTarget(fakePipes[1].transform, targetPos, stepInTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[2].transform.localPosition.x - stepInGapValue / 2f, fakePipes[2].transform.localPosition.y, fakePipes[2].transform.localPosition.z);
            StepToTarget(fakePipes[2].transform, targetPos, stepInTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[3].transform.localPosition.x - (stepInGapValue + stepInGapValue / 2f), fakePipes[3].transform.localPosition.y, fakePipes[3].transform.localPosition.z);
            StepToTarget(fakePipes[3].transform, targetPos, stepInTime, Ease.Linear);
        }
        else if (effectOrientation == PipeOrientation.Vertical)
        {
            targetPos = new Vector3(fakePipes[0].transform.localPosition.x, fakePipes[0].transform.localPosition.y - (stepInGapValue + stepInGapValue / 2f), fakePipes[0].transform.localPosition.z);
            StepToTarget(fakePipes[0].transform, targetPos, stepInTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[1].transform.localPosition.x, fakePipes[1].transform.localPosition.y - stepInGapValue / 2f, fakePipes[1].transform.localPosition.z);
            StepToTarget(fakePipes[1].transform, targetPos, stepInTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[2].transform.localPosition.x, fakePipes[2].transform.localPosition.y + stepInGapValue / 2f, fakePipes[2].transform.localPosition.z);
            StepToTarget(fakePipes[2].transform, targetPos, stepInTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[3].transform.localPosition.x, fakePipes[3].transform.localPosition.y + (stepInGapValue + stepInGapValue / 2f), fakePipes[3].transform.localPosition.z);
            StepToTarget(fakePipes[3].transform, targetPos, stepInTime, Ease.Linear);
        }
    }

    /// <summary>
    /// Index 2 is the centre and stays put; the outer pipes move 0.4 and the inner ones 0.2.
    /// </summary>
    void AnimateInitialPentaPipeAssembly()
    {
        Vector3 targetPos;
        if (effectOrientation == PipeOrientation.Horizontal)
        {
            targetPos = new Vector3(fakePipes[0].transform.localPosition.x - initialGapValue, fakePipes[0].transform.localPosition.y, fakePipes[0].transform.localPosition.z);
            StepToTarget(fakePipes[0].transform, targetPos, initialStepOutTime, Ease.OutSine);

            targetPos = new Vector3(fakePipes[1].transform.localPosition.x - initialGapValue / 2f, fakePipes[1].transform.localPosition.y, fakePipes[1].transform.localPosition.z);
            StepToTarget(fakePipes[1].transform, targetPos, initialStepOutTime, Ease.OutSine);

            targetPos = new Vector3(fakePipes[3].transform.localPosition.x + initialGapValue / 2f, fakePipes[3].transform.localPosition.y, fakePipes[3].transform.localPosition.z);
            StepToTarget(fakePipes[3].transform, targetPos, initialStepOutTime, Ease.OutSine);

            targetPos = new Vector3(fakePipes[4].transform.localPosition.x + initialGapValue, fakePipes[4].transform.localPosition.y, fakePipes[4].transform.localPosition.z);
            StepToTarget(fakePipes[4].transform, targetPos, initialStepOutTime, Ease.OutSine);
        }
        else if (effectOrientation == PipeOrientation.Vertical)
        {
            targetPos = new Vector3(fakePipes[0].transform.localPosition.x, fakePipes[0].transform.localPosition.y + initialGapValue, fakePipes[0].transform.localPosition.z);
            StepToTarget(fakePipes[0].transform, targetPos, initialStepOutTime, Ease.OutSine);

            targetPos = new Vector3(fakePipes[1].transform.localPosition.x, fakePipes[1].transform.localPosition.y + initialGapValue / 2f, fakePipes[1].transform.localPosition.z);
            StepToTarget(fakePipes[1].transform, targetPos, initialStepOutTime, Ease.OutSine);

            targetPos = new Vector3(fakePipes[3].transform.localPosition.x, fakePipes[3].transform.localPosition.y - initialGapValue / 2f, fakePipes[3].transform.localPosition.z);
            StepToTarget(fakePipes[3].transform, targetPos, initialStepOutTime, Ease.OutSine);

            targetPos = new Vector3(fakePipes[4].transform.localPosition.x, fakePipes[4].transform.localPosition.y - initialGapValue, fakePipes[4].transform.localPosition.z);
            StepToTarget(fakePipes[4].transform, targetPos, initialStepOutTime, Ease.OutSine);
        }
    }

    /// <summary>
    /// Outer pipes move a further 0.75 and inner pipes 0.375.
    /// </summary>
    void AnimateStepOutPentaPipeAssembly()
    {
        Vector3 targetPos;
        if (effectOrientation == PipeOrientation.Horizontal)
        {
            targetPos = new Vector3(fakePipes[0].transform.localPosition.x - stepOutGapValue, fakePipes[0].transform.localPosition.y, fakePipes[0].transform.localPosition.z);
            StepToTarget(fakePipes[0].transform, targetPos, stepOutTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[1].transform.localPosition.x - stepOutGapValue / 2f, fakePipes[1].transform.localPosition.y, fakePipes[1].transform.localPosition.z);
            StepToTarget(fakePipes[1].transform, targetPos, stepOutTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[3].transform.localPosition.x + stepOutGapValue / 2f, fakePipes[3].transform.localPosition.y, fakePipes[3].transform.localPosition.z);
            StepToTarget(fakePipes[3].transform, targetPos, stepOutTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[4].transform.localPosition.x + stepOutGapValue, fakePipes[4].transform.localPosition.y, fakePipes[4].transform.localPosition.z);
            StepToTarget(fakePipes[4].transform, targetPos, stepOutTime, Ease.Linear);
        }
        else if (effectOrientation == PipeOrientation.Vertical)
        {
            targetPos = new Vector3(fakePipes[0].transform.localPosition.x, fakePipes[0].transform.localPosition.y + stepOutGapValue, fakePipes[0].transform.localPosition.z);
            StepToTarget(fakePipes[0].transform, targetPos, stepOutTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[1].transform.localPosition.x, fakePipes[1].transform.localPosition.y + stepOutGapValue / 2f, fakePipes[1].transform.localPosition.z);
            StepToTarget(fakePipes[1].transform, targetPos, stepOutTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[3].transform.localPosition.x, fakePipes[3].transform.localPosition.y - stepOutGapValue / 2f, fakePipes[3].transform.localPosition.z);
            StepToTarget(fakePipes[3].transform, targetPos, stepOutTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[4].transform.localPosition.x, fakePipes[4].transform.localPosition.y - stepOutGapValue, fakePipes[4].transform.localPosition.z);
            StepToTarget(fakePipes[4].transform, targetPos, stepOutTime, Ease.Linear);
        }
    }

    /// <summary>
    /// Outer pipes come back 1.05 and inner pipes 0.525, ending nominally 0.1 and 0.05 outward.
    /// </summary>
    void AnimateStepInPentaPipeAssembly()
    {
        Vector3 targetPos;
        if (effectOrientation == PipeOrientation.Horizontal)
        {
            targetPos = new Vector3(fakePipes[0].transform.localPosition.x + stepInGapValue, fakePipes[0].transform.localPosition.y, fakePipes[0].transform.localPosition.z);
            StepToTarget(fakePipes[0].transform, targetPos, stepInTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[1].transform.localPosition.x + stepInGapValue / 2f, fakePipes[1].transform.localPosition.y, fakePipes[1].transform.localPosition.z);
            StepToTarget(fakePipes[1].transform, targetPos, stepInTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[3].transform.localPosition.x - stepInGapValue / 2f, fakePipes[3].transform.localPosition.y, fakePipes[3].transform.localPosition.z);
            StepToTarget(fakePipes[3].transform, targetPos, stepInTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[4].transform.localPosition.x - stepInGapValue, fakePipes[4].transform.localPosition.y, fakePipes[4].transform.localPosition.z);
            StepToTarget(fakePipes[4].transform, targetPos, stepInTime, Ease.Linear);
        }
        else if (effectOrientation == PipeOrientation.Vertical)
        {
            targetPos = new Vector3(fakePipes[0].transform.localPosition.x, fakePipes[0].transform.localPosition.y - stepInGapValue, fakePipes[0].transform.localPosition.z);
            StepToTarget(fakePipes[0].transform, targetPos, stepInTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[1].transform.localPosition.x, fakePipes[1].transform.localPosition.y - stepInGapValue / 2f, fakePipes[1].transform.localPosition.z);
            StepToTarget(fakePipes[1].transform, targetPos, stepInTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[3].transform.localPosition.x, fakePipes[3].transform.localPosition.y + stepInGapValue / 2f, fakePipes[3].transform.localPosition.z);
            StepToTarget(fakePipes[3].transform, targetPos, stepInTime, Ease.Linear);

            targetPos = new Vector3(fakePipes[4].transform.localPosition.x, fakePipes[4].transform.localPosition.y + stepInGapValue, fakePipes[4].transform.localPosition.z);
            StepToTarget(fakePipes[4].transform, targetPos, stepInTime, Ease.Linear);
        }
    }

	/// <summary>
	/// Gives the joined pipe a squash: the inner pipes flatten and recover, while the end pipes,
	/// and the inner ones for four or five, push inward and then back. Two pipes have no inner pipe
	/// and no push, so nothing happens for them.
	/// </summary>
	IEnumerator AnimateSquashPipe()
    {
        // The first and last pipes are skipped; only inner pipes change scale.
        for (int i = 0; i < pipesInEffect; i++)
        {
            if (i == 0 || i == pipesInEffect - 1)
                continue;

            // Shrinks local x by strechValue and grows local y by expandValue. A pipe at 0.9375
            // goes to 0.796875 by 1.078125, and z is unchanged. Local axes turn with the pipe, so
            // this acts the same on a pipe turned for a vertical line.
            Vector3 finalScale = new Vector3(fakePipes[i].transform.localScale.x - fakePipes[i].transform.localScale.x * strechValue,
                                            fakePipes[i].transform.localScale.y + fakePipes[i].transform.localScale.y * expandValue,
                                            fakePipes[i].transform.localScale.z);

			SquashScale(fakePipes[i].transform, squashTime, finalScale);
        }

        // Each push moves a pipe toward the centre over squashTime, waits squashTime - 0.01 s,
        // then moves it back by the same amount. The return starts from wherever the pipe is at
        // that moment.
        Vector3 targetPos;
        switch (pipesInEffect)
        {
            case 2:
                break;

            case 3:
                if (effectOrientation == PipeOrientation.Horizontal)
                {
                    targetPos = new Vector3(fakePipes[0].transform.localPosition.x + extraStepInForSquaser, fakePipes[0].transform.localPosition.y, fakePipes[0].transform.localPosition.z);
                    StepToTarget(fakePipes[0].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[2].transform.localPosition.x - extraStepInForSquaser, fakePipes[2].transform.localPosition.y, fakePipes[2].transform.localPosition.z);
                    StepToTarget(fakePipes[2].transform, targetPos, squashTime, Ease.Linear);

                    yield return new WaitForSeconds(squashTime - .01f);

                    targetPos = new Vector3(fakePipes[0].transform.localPosition.x - extraStepInForSquaser, fakePipes[0].transform.localPosition.y, fakePipes[0].transform.localPosition.z);
                    StepToTarget(fakePipes[0].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[2].transform.localPosition.x + extraStepInForSquaser, fakePipes[2].transform.localPosition.y, fakePipes[2].transform.localPosition.z);
                    StepToTarget(fakePipes[2].transform, targetPos, squashTime, Ease.Linear);

                    yield return new WaitForSeconds(squashTime);
                }
                else if (effectOrientation == PipeOrientation.Vertical)
                {
                    targetPos = new Vector3(fakePipes[0].transform.localPosition.x, fakePipes[0].transform.localPosition.y - extraStepInForSquaser, fakePipes[0].transform.localPosition.z);
                    StepToTarget(fakePipes[0].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[2].transform.localPosition.x, fakePipes[2].transform.localPosition.y + extraStepInForSquaser, fakePipes[2].transform.localPosition.z);
                    StepToTarget(fakePipes[2].transform, targetPos, squashTime, Ease.Linear);

                    yield return new WaitForSeconds(squashTime - .01f);

                    targetPos = new Vector3(fakePipes[0].transform.localPosition.x, fakePipes[0].transform.localPosition.y + extraStepInForSquaser, fakePipes[0].transform.localPosition.z);
                    StepToTarget(fakePipes[0].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[2].transform.localPosition.x, fakePipes[2].transform.localPosition.y - extraStepInForSquaser, fakePipes[2].transform.localPosition.z);
                    StepToTarget(fakePipes[2].transform, targetPos, squashTime, Ease.Linear);

                    yield return new WaitForSeconds(squashTime);
                }
                break;

            // For four pipes the outer ones push in 0.095 + 0.08 = 0.175 and the inner ones 0.08.
            case 4:
                if (effectOrientation == PipeOrientation.Horizontal)
                {
                    targetPos = new Vector3(fakePipes[0].transform.localPosition.x + extraStepInForSquaser + extraStepInIfSquased, fakePipes[0].transform.localPosition.y, fakePipes[0].transform.localPosition.z);
                    StepToTarget(fakePipes[0].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[1].transform.localPosition.x + extraStepInIfSquased, fakePipes[1].transform.localPosition.y, fakePipes[1].transform.localPosition.z);
                    StepToTarget(fakePipes[1].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[2].transform.localPosition.x - extraStepInIfSquased, fakePipes[2].transform.localPosition.y, fakePipes[2].transform.localPosition.z);
                    StepToTarget(fakePipes[2].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[3].transform.localPosition.x - extraStepInForSquaser - extraStepInIfSquased, fakePipes[3].transform.localPosition.y, fakePipes[3].transform.localPosition.z);
                    StepToTarget(fakePipes[3].transform, targetPos, squashTime, Ease.Linear);

                    yield return new WaitForSeconds(squashTime - .01f);

                    targetPos = new Vector3(fakePipes[0].transform.localPosition.x - extraStepInForSquaser - extraStepInIfSquased, fakePipes[0].transform.localPosition.y, fakePipes[0].transform.localPosition.z);
                    StepToTarget(fakePipes[0].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[1].transform.localPosition.x - extraStepInIfSquased, fakePipes[1].transform.localPosition.y, fakePipes[1].transform.localPosition.z);
                    StepToTarget(fakePipes[1].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[2].transform.localPosition.x + extraStepInIfSquased, fakePipes[2].transform.localPosition.y, fakePipes[2].transform.localPosition.z);
                    StepToTarget(fakePipes[2].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[3].transform.localPosition.x + extraStepInForSquaser + extraStepInIfSquased, fakePipes[3].transform.localPosition.y, fakePipes[3].transform.localPosition.z);
                    StepToTarget(fakePipes[3].transform, targetPos, squashTime, Ease.Linear);

                    yield return new WaitForSeconds(squashTime);
                }
                else if (effectOrientation == PipeOrientation.Vertical)
                {
                    targetPos = new Vector3(fakePipes[0].transform.localPosition.x, fakePipes[0].transform.localPosition.y - extraStepInForSquaser - extraStepInIfSquased, fakePipes[0].transform.localPosition.z);
                    StepToTarget(fakePipes[0].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[1].transform.localPosition.x, fakePipes[1].transform.localPosition.y - extraStepInIfSquased, fakePipes[1].transform.localPosition.z);
                    StepToTarget(fakePipes[1].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[2].transform.localPosition.x, fakePipes[2].transform.localPosition.y + extraStepInIfSquased, fakePipes[2].transform.localPosition.z);
                    StepToTarget(fakePipes[2].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[3].transform.localPosition.x, fakePipes[3].transform.localPosition.y + extraStepInForSquaser + extraStepInIfSquased, fakePipes[3].transform.localPosition.z);
                    StepToTarget(fakePipes[3].transform, targetPos, squashTime, Ease.Linear);

                    yield return new WaitForSeconds(squashTime - .01f);

                    targetPos = new Vector3(fakePipes[0].transform.localPosition.x, fakePipes[0].transform.localPosition.y + extraStepInForSquaser + extraStepInIfSquased, fakePipes[0].transform.localPosition.z);
                    StepToTarget(fakePipes[0].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[1].transform.localPosition.x, fakePipes[1].transform.localPosition.y + extraStepInIfSquased, fakePipes[1].transform.localPosition.z);
                    StepToTarget(fakePipes[1].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[2].transform.localPosition.x, fakePipes[2].transform.localPosition.y - extraStepInIfSquased, fakePipes[2].transform.localPosition.z);
                    StepToTarget(fakePipes[2].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[3].transform.localPosition.x, fakePipes[3].transform.localPosition.y - extraStepInForSquaser - extraStepInIfSquased, fakePipes[3].transform.localPosition.z);
                    StepToTarget(fakePipes[3].transform, targetPos, squashTime, Ease.Linear);

                    yield return new WaitForSeconds(squashTime);
                }
                break;

            // For five pipes the outer ones push in 0.19 + 0.04 = 0.23 and the inner ones 0.095 +
            // 0.04 = 0.135; the centre pipe only squashes.
            case 5:
                if (effectOrientation == PipeOrientation.Horizontal)
                {
                    targetPos = new Vector3(fakePipes[0].transform.localPosition.x + (extraStepInForSquaser * 2f) + extraStepInIfSquased / 2f, fakePipes[0].transform.localPosition.y, fakePipes[0].transform.localPosition.z);
                    StepToTarget(fakePipes[0].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[1].transform.localPosition.x + extraStepInForSquaser + extraStepInIfSquased / 2f, fakePipes[1].transform.localPosition.y, fakePipes[1].transform.localPosition.z);
                    StepToTarget(fakePipes[1].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[3].transform.localPosition.x - extraStepInForSquaser - extraStepInIfSquased / 2f, fakePipes[3].transform.localPosition.y, fakePipes[3].transform.localPosition.z);
                    StepToTarget(fakePipes[3].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[4].transform.localPosition.x - (extraStepInForSquaser * 2f) - extraStepInIfSquased / 2f, fakePipes[4].transform.localPosition.y, fakePipes[4].transform.localPosition.z);
                    StepToTarget(fakePipes[4].transform, targetPos, squashTime, Ease.Linear);

                    yield return new WaitForSeconds(squashTime - .01f);

                    targetPos = new Vector3(fakePipes[0].transform.localPosition.x - (extraStepInForSquaser * 2f) - extraStepInIfSquased / 2f, fakePipes[0].transform.localPosition.y, fakePipes[0].transform.localPosition.z);
                    StepToTarget(fakePipes[0].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[1].transform.localPosition.x - extraStepInForSquaser - extraStepInIfSquased / 2f, fakePipes[1].transform.localPosition.y, fakePipes[1].transform.localPosition.z);
                    StepToTarget(fakePipes[1].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[3].transform.localPosition.x + extraStepInForSquaser + extraStepInIfSquased / 2f, fakePipes[3].transform.localPosition.y, fakePipes[3].transform.localPosition.z);
                    StepToTarget(fakePipes[3].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[4].transform.localPosition.x + (extraStepInForSquaser * 2f) + extraStepInIfSquased / 2f, fakePipes[4].transform.localPosition.y, fakePipes[4].transform.localPosition.z);
                    StepToTarget(fakePipes[4].transform, targetPos, squashTime, Ease.Linear);

                    yield return new WaitForSeconds(squashTime);
                }
                else if (effectOrientation == PipeOrientation.Vertical)
                {
                    targetPos = new Vector3(fakePipes[0].transform.localPosition.x, fakePipes[0].transform.localPosition.y - (extraStepInForSquaser * 2f) - extraStepInIfSquased / 2f, fakePipes[0].transform.localPosition.z);
                    StepToTarget(fakePipes[0].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[1].transform.localPosition.x, fakePipes[1].transform.localPosition.y - extraStepInForSquaser - extraStepInIfSquased / 2f, fakePipes[1].transform.localPosition.z);
                    StepToTarget(fakePipes[1].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[3].transform.localPosition.x, fakePipes[3].transform.localPosition.y + extraStepInForSquaser + extraStepInIfSquased / 2f, fakePipes[3].transform.localPosition.z);
                    StepToTarget(fakePipes[3].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[4].transform.localPosition.x, fakePipes[4].transform.localPosition.y + (extraStepInForSquaser * 2f) + extraStepInIfSquased / 2f, fakePipes[4].transform.localPosition.z);
                    StepToTarget(fakePipes[4].transform, targetPos, squashTime, Ease.Linear);

                    yield return new WaitForSeconds(squashTime - .01f);

                    targetPos = new Vector3(fakePipes[0].transform.localPosition.x, fakePipes[0].transform.localPosition.y + (extraStepInForSquaser * 2f) + extraStepInIfSquased / 2f, fakePipes[0].transform.localPosition.z);
                    StepToTarget(fakePipes[0].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[1].transform.localPosition.x, fakePipes[1].transform.localPosition.y + extraStepInForSquaser+ extraStepInIfSquased / 2f, fakePipes[1].transform.localPosition.z);
                    StepToTarget(fakePipes[1].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[3].transform.localPosition.x, fakePipes[3].transform.localPosition.y - extraStepInForSquaser - extraStepInIfSquased / 2f, fakePipes[3].transform.localPosition.z);
                    StepToTarget(fakePipes[3].transform, targetPos, squashTime, Ease.Linear);
                    targetPos = new Vector3(fakePipes[4].transform.localPosition.x, fakePipes[4].transform.localPosition.y - (extraStepInForSquaser * 2f) - extraStepInIfSquased / 2f, fakePipes[4].transform.localPosition.z);
                    StepToTarget(fakePipes[4].transform, targetPos, squashTime, Ease.Linear);

                    yield return new WaitForSeconds(squashTime);
                }
                break;
        }
    }

    /// <summary>
    /// Tweens to a uniform scale, setting z to the same value as x and y.
    /// </summary>
    void ScaleTo(Transform spriteTransform, float scaleValue, float scaleTime, Ease easeType)
    {
        Vector3 targetScale = Vector3.one * scaleValue;
        spriteTransform.DOScale(targetScale, scaleTime).SetEase(easeType);
    }

    /// <summary>
    /// Tweens the local position. Callers work out the target from the current localPosition, so
    /// each call is a relative step.
    /// </summary>
    void StepToTarget(Transform spriteTransform, Vector3 targetPos, float time, Ease easeType)
    {
        spriteTransform.DOLocalMove(targetPos, time).SetEase(easeType);
    }

    /// <summary>
    /// Targets the current z angle minus 90 degrees, read when the call is made.
    /// </summary>
    void RotateToMatch(Transform spriteTransform, float time, Ease easeType)
    {
        Vector3 currentRot = spriteTransform.localEulerAngles;
        Vector3 targetRot = new Vector3(currentRot.x, currentRot.y, currentRot.z - 90f);
        spriteTransform.DOLocalRotate(targetRot, time).SetEase(easeType);
    }

    /// <summary>
    /// Scales to finalScale and then back to the scale the pipe had when called, each leg taking
    /// time, so the whole squash lasts twice that. Calling it during another scale tween would
    /// return the pipe to that tween's value at the time of the call.
    /// </summary>
    void SquashScale(Transform pipe, float time, Vector3 finalScale)
    {
        Vector3 originalScale = pipe.localScale;
        pipe.DOScale(finalScale, time).SetEase(Ease.Linear).OnComplete(() =>
            {
                pipe.DOScale(originalScale, time).SetEase(Ease.Linear);
            });
    }

	/// <summary>
	/// Creates one spark per joint, pipesInEffect - 1 in all: one on each pipe except the last,
	/// parented to that pipe's first child at its local origin. Four pipes get sparks on indices 0,
	/// 1 and 2.
	/// </summary>
	void SpawnParticles()
	{
		for (int i = 0; i < pipesInEffect; i++)
		{
			if (i + 1 < pipesInEffect)
			{
				GameObject sparks = Instantiate(sparksParticles);
				sparks.transform.SetParent(fakePipes[i].transform.GetChild(0));
				sparks.transform.localPosition = Vector3.zero;

				// For vertical lines the anchor child turns 90 degrees about z, taking the freshly
				// parented sparks with it. Relative to the effect, this cancels the pipe's own
				// opposite 90 degree turn, so the sparks face the same way as on a horizontal
				// line.
				if (effectOrientation == PipeOrientation.Vertical)
					fakePipes[i].transform.GetChild(0).localEulerAngles = new Vector3(fakePipes[i].transform.GetChild(0).localEulerAngles.x, fakePipes[i].transform.GetChild(0).localEulerAngles.y, fakePipes[i].transform.GetChild(0).localEulerAngles.z + 90f);

				// The 5 s timer only matters if the effect lives that long. Otherwise the sparks,
				// as descendants, go when FinishEffectLogic destroys the effect, about 1.3 s later
				// in the nominal timeline.
				Destroy(sparks, 5f);
			}
		}
	}

    /// <summary>
    /// Flies the joined pipe toward the turns indicator. It first backs away briefly in a short
    /// wind-up, then travels to the indicator while shrinking to 0.3 scale, taking 0.5 s in all.
    /// </summary>
    IEnumerator ScaleMoveToUiAndDestroy()
    {
        // The indicator is drawn by the UI camera, so its world position is first converted to a
        // screen point through that camera.
        Vector3 screenFinalPos = Singleton<SWGame>.Instance.UI.uiCamera.WorldToScreenPoint(Singleton<SWGame>.Instance.UI.turnsIndicator.transform.position);
        // Converts that screen point back through the game camera, using the camera-to-effect
        // distance as depth, so the target lies at the effect's depth rather than on the camera
        // plane.
        Vector3 finalPos = Singleton<Match3Manager>.Instance.gameCamera.ScreenToWorldPoint(new Vector3(screenFinalPos.x, screenFinalPos.y, Vector3.Distance(Singleton<Match3Manager>.Instance.gameCamera.transform.position, transform.position)));

        // The vector is built from the x and y offsets away from the target plus the effect's own
        // z value, then normalized; half of it is added to the position to make the wind-up point.
        Vector3 backPos = new Vector3(transform.position.x - finalPos.x, transform.position.y - finalPos.y, transform.position.z).normalized;
        backPos = transform.position + backPos * .5f;
        // The trip to the indicator and the shrink start only when the wind-up finishes, through
        // OnComplete, so the two moves never overlap.
        transform.DOLocalMove(backPos, travelAwayFromUiTime, false).SetEase(Ease.OutSine).OnComplete(() => 
        {
            transform.DOLocalMove(finalPos, travelToUiTime, false).SetEase(Ease.InOutSine);
            transform.DOScale(Vector3.one * .3f, travelToUiTime).SetEase(Ease.InOutSine);
        });

        // Waits the wind-up and trip times together before LogicChain moves on to destroy the
        // effect.
        yield return new WaitForSeconds(travelAwayFromUiTime + travelToUiTime);
    }

    /// <summary>
    /// Destroying the object runs OnDestroy, which raises OnPipeEffectFinished and stops the
    /// remaining coroutines.
    /// </summary>
    void FinishEffectLogic()
    {
        Destroy(gameObject);
    }
}
