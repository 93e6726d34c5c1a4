/*
 * Shows a bar with a fill image on a UI object. Awake takes the first Image in the children as the
 * bar and the first Image under the bar's first child as the fill. Init applies the stored sprites
 * and amount, and the fades tween the alpha of both images over fadeTime.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ObnoNex.Game.Match3Engine.GameFlow;
using ElmeNex.Core.Utils;

public class UIBar : UIObject
{
	[Header("UIBar")]
	public Sprite barImage = null;
	public Sprite progressBarImage = null;


	[Range(0,1)]
	public float ammount;

	protected Image bar;
	protected Image progressBar;

	public override void Awake()
	{
		base.Awake();

        bar = GetComponentInChildren<Image>();
        // GetChild(0) needs the bar to have at least one child; the fill is searched from that
        // child downward.
        progressBar = bar.transform.GetChild(0).GetComponentInChildren<Image>();
	}

	public override void Init()
	{
		base.Init();

		this.SetBarImage(barImage);
		this.SetBarProgressImage(progressBarImage);
		this.SetProgress(ammount);
	}

	public override void FadeIn()
	{
		base.FadeIn();

		bar.DOFade(1, fadeTime);
		progressBar.DOFade(1, fadeTime);

	}

	public override void FadeOut()
	{
		base.FadeOut();

		bar.DOFade(0, fadeTime);
		progressBar.DOFade(0, fadeTime);

	}

	public virtual void SetProgress( float value01 )
	{
		ammount = value01;

		if (progressBar != null)
		{
			// The fill animates linearly over a quarter second; before Awake has run, only the
			// stored amount changes.
			progressBar.DOFillAmount( ammount, .25f ).SetEase(Ease.Linear);
		}
	}

	public virtual void SetBarImage(Sprite sprite)
	{
		barImage = sprite;

		if (bar != null)
		{
			bar.sprite = sprite;
		}

	}

    public virtual void SetBarProgressImage(Sprite sprite)
    {
        progressBarImage = sprite;

        if (progressBar != null)
        {
            progressBar.sprite = sprite;
        }

    }

}
