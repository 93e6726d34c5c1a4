/*
 * Counter that passes data and fades on to its optional child panel, image, text and bar. Awake
 * finds each child component. Init pushes the stored values through SetData and registers fade-in
 * and fade-out callbacks with the game logic, for after tiles are placed and before free fall.
 * Each setter stores its value and passes it on, unless Block(true) has frozen all four.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ObnoNex.Game.Match3Engine.GameFlow;
using ElmeNex.Core.Utils;

public class UICounter : UIObject
{
    [Header("UICounter")]
    public Sprite background = null;
    public Sprite image = null;
    public string text;

    [Range(0, 1)]
    public float progress;

    protected   UIPanel uiPanel;
    protected   UIImage uiImage;
    protected   UIText uiText;
    protected   UIBar uiBar;

    /// <summary>
    /// While this is set, all four setters ignore their input and what is shown stays the same.
    /// </summary>
    protected bool isBlocked = false;

    public override void Awake()
	{
		base.Awake();

        uiPanel = GetComponentInChildren<UIPanel>();
        uiImage = GetComponentInChildren<UIImage>();
        uiText = GetComponentInChildren<UIText>();
        uiBar = GetComponentInChildren<UIBar>();
    }

    public override void Init()
	{
		base.Init();

        // Has to run after Awake, because SetData skips any child that Awake did not find.
        SetData(background, image, text, progress);
        SWGame.Instance.Logic.AddActionSpecified(ActionMoments.AfterTheTilesAreOnTheBoard, FadeInAfterTIlesOnBoard);
        SWGame.Instance.Logic.AddActionSpecified(ActionMoments.BeforeFreeFall, FadeOutBeforeFreeFall);

    }

    /// <summary>
    /// Returns a bool because the logic's action registration expects one; here it is always true.
    /// </summary>
    bool FadeInAfterTIlesOnBoard()
    {
        FadeIn();
        return true;
    }

    bool FadeOutBeforeFreeFall()
    {
        FadeOut();
        return true;
    }

    public override void FadeIn()
	{
		base.FadeIn();

        if (uiPanel != null)
        {
            uiPanel.FadeIn();
        }

        if (uiImage != null)
        {
            uiImage.FadeIn();
        }

        if (uiText != null)
        {
            uiText.FadeIn();
        }

        if (uiBar != null)
        {
            uiBar.FadeIn();
        }
    }

	public override void FadeOut()
	{
		base.FadeOut();

        if (uiPanel != null)
        {
            uiPanel.FadeOut();
        }

        if (uiImage != null)
        {
            uiImage.FadeOut();
        }

        if (uiText != null)
        {
            uiText.FadeOut();
        }

        if (uiBar != null)
        {
            uiBar.FadeOut();
        }
    }

    public void SetData ( Sprite bgSprite, Sprite sprite, string text, float progress01 )
    {
        // Each part is updated only if its child exists. A null background is still applied, but
        // SetImage ignores a null sprite.
        if (uiPanel != null)
        {
            SetBackground(bgSprite);
        }

        if (uiImage != null)
        {
            SetImage(sprite);
        }

        if (uiText != null)
        {
            SetText(text);
        }

        if (uiBar != null)
        {
            SetProgress(progress01);
        }
    }

    public void SetBackground( Sprite sprite )
    {
        if (!isBlocked)
        {
            this.background = sprite;
            if (uiPanel != null)
            {
                uiPanel.SetBackground(background);
            }
        }
    }

    public void SetImage( Sprite sprite )
    {
        // A null sprite is ignored, so the previous image stays.
        if (!isBlocked && sprite != null)
        {
            this.image = sprite;
            if (uiImage != null)
            {
                uiImage.SetImage(image);
            }
        }
    }

    public void SetText ( string _text )
    {
        if (!isBlocked)
        {
            this.text = _text;
            if (uiText != null)
            {
                uiText.SetText(text);
            }
        }
    }

    /// <summary>
    /// The value is a 0..1 fraction, matching the field's Range and the bar's fill amount.
    /// </summary>
    public void SetProgress ( float value01 )
    {

        if (!isBlocked)
        {
            this.progress = value01;
            if (uiBar != null)
            {
                uiBar.SetProgress(progress);
            }
        }
    }

    public void Block (bool val)
    {
        isBlocked = val;
    }

}
