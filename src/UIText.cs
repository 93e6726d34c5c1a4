using UnityEngine;
using DG.Tweening;

/// <summary>
/// Text element that pushes its text and color to the first child Text component and fades it with
/// the base fade.
/// </summary>
public class UIText : UIObject 
{
    [Header("UIText")]
    public string text;
    public Color textColor = Color.white;

    protected UnityEngine.UI.Text uiText;

    public override void Awake()
    {
        base.Awake();

        uiText = GetComponentInChildren<UnityEngine.UI.Text>();
    }

    public override void Init()
    {
        base.Init();

        // Applies the inspector values, which needs Awake to have found uiText first.
        SetText(text);
        SetColor(textColor);
    }

    public override void FadeIn()
    {
        base.FadeIn();

        // No null check here, unlike SetText, so fading needs a Text component.
        uiText.DOFade(1, fadeTime);
    }

    public override void FadeOut()
    {
        base.FadeOut();

        uiText.DOFade(0, fadeTime);
    }

    /// <summary>
    /// The value is stored even without a Text component.
    /// </summary>
    public void SetText(string _text)
    {
        text = _text;
        if(uiText != null) uiText.text = text;
    }

    public void SetColor(Color _color)
    {
        textColor = _color;
        if(uiText != null) uiText.color = textColor;
    }
}
