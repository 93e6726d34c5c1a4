/*
 * Drives the animator and board effects of a character that jumps between platforms on the match-3
 * board. InitController creates a target marker and a crack effect and subscribes to the
 * board-finished-setup event. That handler builds one platform for each cell of a stored board
 * path and keeps the first two as current and next. Animator event methods then read the current
 * and next cells from temporal data, choose a short or long jump, move the platforms, and move the
 * target marker after a delay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;

public class HuridAnimator : CharacterAnimator
{
    [Header("Animations")]
    public string jumpShortTrigger = "jumpShort";
    public string jumpLongTrigger = "jumpLong";
    public string walkTrigger = "walk";

    [Header("Audio")]
    public string jumpAudioKey = "Hurid_Jump";
    public string landAudioKey = "Hurid_Land";

    [Header("Particles And Effects")]
    public string plataformPrefabName = "HuridEffect";
    public string targetEffetPreafabName = "Hurid_Target_Effect";
    public string crackEffectPrefabName = "Hurid_Crack_Effect";
    /// <summary>
    /// Bool parameter on the target effect's Animator; JumpStartAnim sets it, and the delayed
    /// callback in UpdateTargetEffect clears it.
    /// </summary>
    string targetEffetFastKey = "fast";

    /// <summary>
    /// Duration in seconds of the open and close scale tweens.
    /// </summary>
    float timeToPlatformActive = 0.5f;

    BoardEffect targetEffect;
    Animator targetEffectAnim;
    BoardEffect crackEffect;

    /// <summary>
    /// Only the first two platforms of the path are kept; UpdatePositions and UpdatePlatformEffects
    /// use both, so HandleOnBoardFinishedSetup has to fill them before any jump event fires.
    /// </summary>
    BoardEffect platformCurrent;
    BoardEffect platformNext;

    string jumpKey;

    Vector2 lastBoard = new Vector2(-1, -1);
    /// <summary>
    /// Stays true until the first JumpEndAnim; while it is set, UpdatePlatformEffects places both
    /// platforms without checking anything.
    /// </summary>
    bool firstExecute = true;

    /// <summary>
    /// currenBoard and nextBoard hold cells read from temporal data, while currentPos and nextPos
    /// hold where the two platforms sit at the moment.
    /// </summary>
    Vector2 currenBoard = new Vector2(-1,-1);
    Vector2 currentPos = new Vector2(-1, -1);


    Vector2 nextBoard = new Vector2(-1, -1);
    Vector2 nextPos = new Vector2(-1, -1);


    // Use this for initialization
    public override void InitController()
    {
        base.InitController();

        targetEffect = InstantiateBoardEffect(targetEffetPreafabName);
        if (targetEffect != null)
        {
            targetEffectAnim = targetEffect.GetComponent<Animator>();
        }

        crackEffect = InstantiateBoardEffect(crackEffectPrefabName);

        // Subscribes to a static event; OnDestroy removes the handler so it does not outlive this
        // object.
        AbstractBoardRenderer.OnBoardFinishedSetup += HandleOnBoardFinishedSetup;


    }
    private void OnDestroy()
    {
        DestroyController();


        AbstractBoardRenderer.OnBoardFinishedSetup -= HandleOnBoardFinishedSetup;
    }




    public void HandleOnBoardFinishedSetup( AbstractBoardRenderer sender )
    {
        // A missing or empty path leaves both platform references null.
        List<Vector2> boardPath = GetTemporalData<List<Vector2>>(AbstractAction.boardPathKey, null);
        if (boardPath != null && boardPath.Count > 0)
        {
            Vector2 boardSize= MyCharacter.Animator.sizeOnBoard;


            foreach (Vector2 p in boardPath)
            {

                // Each path cell gets its own platform, which opens with a scale tween; cells
                // after the second still get a platform but are not kept as current or next.
                BoardEffect plataform = InstantiateBoardEffect(plataformPrefabName);
                plataform.SetOnBoard(p, boardSize);
                OpenPlatform(plataform);

                Debug.Log("PLATAFORMA CREADA!!! -> " + p);
                if (platformCurrent == null)
                {
                    platformCurrent = plataform;
                }
                else
                {
                    if (platformNext == null)
                    {
                        platformNext = plataform;
                    }
                }
                
            }
        }
        
    }



    [AnimatorMethod]
    public void CreatePlatforms()
    {
        // Clears the walk bool and both jump bools, then rereads the cells and places the
        // platforms.
        MyAnimator.SetBool(walkTrigger, false);
        MyAnimator.SetBool(jumpShortTrigger, false);
        MyAnimator.SetBool(jumpLongTrigger, false);
        UpdatePositions();
        UpdatePlatformEffects();
    }


    [AnimatorMethod]
    public void WalkAnim()
    {
        MyAnimator.SetBool(walkTrigger, true);
        MyAnimator.SetBool(jumpShortTrigger, false);
        MyAnimator.SetBool(jumpLongTrigger, false);
    }

    [AnimatorMethod]
    public void JumpStartAnim()
    {
        UpdatePositions();
        AudioEventsBroadcaster.SendAudioEvent(jumpAudioKey);
        // The distance is measured in cells. Example: from (0,0) to (3,1) it is about 3.16, which
        // is over 3, so the long jump is used; from (0,0) to (3,0) it is exactly 3, which gives
        // the short jump.
        float dist = Vector2.Distance(currenBoard, nextBoard);
        jumpKey = dist > 3 ? jumpLongTrigger : jumpShortTrigger;
        MyAnimator.SetTrigger(jumpKey);
        if (targetEffectAnim !=  null)
        {
            targetEffectAnim.SetBool(targetEffetFastKey, true);
        }
        UpdatePlatformEffects();
    }

    [AnimatorMethod]
    public void JumpEndAnim()
    {
        UpdatePositions();

        MyAnimator.SetBool(walkTrigger, false);
        UpdateTargetEffect();
        // From here on, UpdatePlatformEffects moves platforms only when they sit swapped relative
        // to the cells.
        firstExecute = false;
    }

    [AnimatorMethod]
    public void IdleAnim()
    {
        MyAnimator.SetBool(walkTrigger, false);

    }

    void UpdatePositions()
    {
        // (-1,-1) is the fallback when the key holds no value.
        currenBoard = GetTemporalData(AbstractAction.AbstractActionData.ActionKey.currentBoardPiece, new Vector2(-1, -1));
        currentPos = platformCurrent.BoardPos;
        nextBoard = GetTemporalData(AbstractAction.AbstractActionData.ActionKey.nextBoardPiece, new Vector2(-1, -1));
        nextPos = platformNext.BoardPos;
    }

    void UpdateTargetEffect()
    {

        if (targetEffect != null && targetEffectAnim != null)
        {            
            // The marker moves after 1.5 seconds and reads nextBoardPiece again at that time, so
            // it takes the value current then, not the one UpdatePositions read. Passing false
            // keeps its scale.
            RenneZoUtils.Instance.DoAfterSeconds(1.5f, () =>
            {
                targetEffectAnim.SetBool(targetEffetFastKey, false);
                Vector2 pos = GetTemporalData(AbstractAction.AbstractActionData.ActionKey.nextBoardPiece, new Vector2(-1, -1));
                Vector2 boardSize = MyCharacter.Animator.sizeOnBoard;
                targetEffect.SetOnBoard(pos, boardSize, false);
            });
            
        }
    }

    public void UpdateCrackEffect()
    {
        if (crackEffect != null && MyCharacter != null)
        {
            // Only runs once the current platform has been placed; otherwise neither the sound nor
            // the effect plays.
            if (!platformCurrent.BoardPos.Equals( new Vector2(-1, -1)))
            {
                AudioEventsBroadcaster.SendAudioEvent(landAudioKey);
                Vector2 boardSixe = GetTemporalData(AbstractAction.AbstractActionData.ActionKey.boardSize, new Vector2(1, 1));
                // Turning the object off and then on gives it a fresh activation, even when it is
                // still active from an earlier landing.
                crackEffect.gameObject.SetActive(false);
                crackEffect.gameObject.SetActive(true);                

                // Uses currenBoard as UpdatePositions last read it, and the size from temporal
                // data (1x1 if missing) rather than sizeOnBoard.
                crackEffect.SetOnBoard(currenBoard, boardSixe);
                RenneZoUtils.Instance.DoAfterSeconds(1.5f, () => {
                    crackEffect.gameObject.SetActive(false);
                });
            }
        }
    }

    void UpdatePlatformEffects()
    {
        var boardSize = MyCharacter.Animator.sizeOnBoard;
        // The first run places both platforms; after that they move only when the current platform
        // sits on the next cell and the next platform sits on the current cell. Example: cells
        // (2,2)->(4,2) with platforms at (4,2) and (2,2) puts platformCurrent at (2,2) and
        // platformNext at (4,2).
        if (firstExecute || (currentPos.Equals(nextBoard) && nextPos.Equals(currenBoard)))
        {
            platformCurrent.SetOnBoard(currenBoard, boardSize);
            platformNext.SetOnBoard(nextBoard, boardSize);
        }
    }

    void ClosePlatform(BoardEffect effect, System.Action OnClosed = null)
    {
        if (effect != null)
        {
            // Only the X scale is tweened to zero, and OnClosed runs when the tween completes; a
            // null effect skips both.
            effect.transform.DOScaleX(0, timeToPlatformActive).OnComplete(() =>
            {
                if (OnClosed != null)
                {
                    OnClosed();
                }
            });
        }
    }

    void OpenPlatform(BoardEffect effect, System.Action OnOpened = null)
    {
        var scale = effect.transform.localScale;
        effect.gameObject.SetActive(true);
        // Width starts at zero and tweens back to the X scale the effect had before this call, so
        // a size set earlier by SetOnBoard is the size it opens to.
        effect.transform.localScale = new Vector3(0, scale.y, scale.z);
        effect.transform.DOScaleX(scale.x, timeToPlatformActive).OnComplete(() =>
        {
            if (OnOpened != null)
            {
                OnOpened();
            }
        });
    }

    bool IsLikePrevOrNull(Vector2 boardPiecePos)
    {
        // True only for a real cell, not (-1,-1), that equals lastBoard; (-1,-1) returns false.
        return !boardPiecePos.Equals(new Vector2(-1, -1)) && boardPiecePos.Equals(lastBoard);
    }




}
