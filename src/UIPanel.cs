using UnityEngine;
using DG.Tweening;

/// <summary>
/// Panel whose background sprite and child images are set up in Awake and Init, and faded together
/// with the base fade.
/// </summary>
public class UIPanel : UIObject 
{
    [Header("UIPanel")]
    public Sprite backgroundImage;

    private UnityEngine.UI.Image uiImage;
    private UnityEngine.UI.Image[] otherImages;

    public override void Awake()
    {
        base.Awake();

        // The first Image found on this object or its children becomes the background image, and
        // otherImages collects every Image under it.
        uiImage = GetComponentInChildren<UnityEngine.UI.Image>();
        if(uiImage != null)
        {
            otherImages = uiImage.GetComponentsInChildren<UnityEngine.UI.Image>();
        }
    }

    public override void Init()
    {
        base.Init();

        SetBackground(backgroundImage);
    }

    public override void FadeIn()
    {
        base.FadeIn();

        // DOFade tweens alpha to 1 over fadeTime; uiImage is used without a null check, so the
        // panel needs an Image.
        uiImage.DOFade(1, fadeTime);
        if (otherImages != null && otherImages.Length > 0)
            foreach (UnityEngine.UI.Image image_ in otherImages) 
                image_.DOFade(1, fadeTime);
    }

    public override void FadeOut()
    {
        base.FadeOut();

        uiImage.DOFade(0, fadeTime);
        if (otherImages != null && otherImages.Length > 0)
            foreach (UnityEngine.UI.Image image_ in otherImages)
                image_.DOFade(0, fadeTime);
    }

    /// <summary>
    /// The sprite is stored even when no Image was found, so the field always reflects the last
    /// requested background.
    /// </summary>
    public virtual void SetBackground(Sprite sprite)
    {
        backgroundImage = sprite;

        if(uiImage != null) uiImage.sprite = backgroundImage;
    }
}
