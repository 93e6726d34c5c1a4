/*
 * Wraps the first Image in the children of a UI object: it sets that Image's sprite and size and
 * fades its alpha over fadeTime.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ObnoNex.Game.Match3Engine.GameFlow;
using ElmeNex.Core.Utils;


public class UIImage : UIObject
{
	[Header("UIImage")]
	public Sprite image = null;

	private Image uiImage;

    /// <summary>
    /// Applied as the Image rect's sizeDelta in Init.
    /// </summary>
    public Vector2 size = new Vector2(20f, 20f);

	public override void Awake()
	{
		base.Awake();

        uiImage = GetComponentInChildren<Image>();
    }

	public override void Init()
	{
		base.Init();

        SetImage(image);
        SetSize(size);
	}

	public override void FadeIn()
	{
		base.FadeIn();

		uiImage.DOFade(1, fadeTime);
	}

	public override void FadeOut()
	{
		base.FadeOut();

		uiImage.DOFade(0, fadeTime);
	}

	public virtual void SetImage(Sprite sprite)
	{
        if (sprite != null)
        {
            image = sprite;

            if (uiImage != null)
            {
                uiImage.sprite = image;
            }
        }

        // The Image is enabled only when a sprite is stored. Example: SetImage(null) after a
        // sprite keeps the Image visible with the old sprite.
        uiImage.enabled = image == null ? false : true;
    }

    public virtual void SetSize(Vector2 _size)
    {
        size =_size;

        if (uiImage != null)
        {
            uiImage.rectTransform.sizeDelta = size;
        }

    }
}
