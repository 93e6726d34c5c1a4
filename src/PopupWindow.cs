using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A window shown over the current navigation window. It may be dismissed by Back, it may be limited to some
/// windows, and it may show the screen rendered through its effect behind it.
/// </summary>
public class PopupWindow : Window
{
    private readonly List<WindowId> allowedWindows;
    private readonly List<WindowId> forbiddenWindows;
    private Texture2D renderedEffect;

    internal PopupWindow(WindowData windowData) : base(windowData)
    {
        CanBeDismissed = windowData.canBeDismissed;
        // Unity keeps an empty string for no effect; the manager asks for null.
        EffectPath = string.IsNullOrEmpty(windowData.effect) ? null : windowData.effect;
        allowedWindows = windowData.allowedWindows;
        forbiddenWindows = windowData.forbiddenWindows;
    }

    public bool CanBeDismissed { get; private set; }

    public string EffectPath { get; private set; }

    public PopupWindowView PopupWindowView
    {
        get { return GetWindowComponent<PopupWindowView>(); }
    }

    /// <summary>
    /// A popup with allowed windows shows only over those; it never shows over a forbidden one.
    /// </summary>
    public bool CanBeShownInWindow(WindowId windowId)
    {
        if (forbiddenWindows != null && forbiddenWindows.Contains(windowId))
        {
            return false;
        }

        return allowedWindows == null || allowedWindows.Count == 0 || allowedWindows.Contains(windowId);
    }

    /// <summary>
    /// Keeps the screen rendered through the effect for the popup's view; the manager renders it before the
    /// popup is loaded, so a view loaded later gets it in Load.
    /// </summary>
    public void SetRenderedEffect(Texture2D texture)
    {
        if (renderedEffect != null && renderedEffect != texture)
        {
            Object.Destroy(renderedEffect);
        }

        renderedEffect = texture;
        ShowRenderedEffect();
    }

    public override void Load(GameObject go, GameObject canvas)
    {
        base.Load(go, canvas);
        ShowRenderedEffect();
    }

    public override List<Object> GetObjectsToDestroy()
    {
        List<Object> objectsToDestroy = base.GetObjectsToDestroy();
        if (renderedEffect != null)
        {
            objectsToDestroy.Add(renderedEffect);
        }

        return objectsToDestroy;
    }

    public override void UnLoad()
    {
        base.UnLoad();
        renderedEffect = null;
    }

    private void ShowRenderedEffect()
    {
        PopupWindowView view = PopupWindowView;
        if (renderedEffect != null && view != null)
        {
            view.ShowRenderedEffect(renderedEffect);
        }
    }
}
