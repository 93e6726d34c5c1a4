using System;
using System.Collections.Generic;
using DebugTools;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A window the WindowManager handles, built from its WindowData. The manager instantiates the prefab and hands
/// it to Load; the window finds its WindowLogic, WindowViewConfigurator and WindowAnimator on it. Show and Hide
/// play the window's animations and raise its events in three sets: the WindowManager's own, the External ones
/// that the manager passes on to its listeners, and the Logic ones of the window's WindowLogic.
/// </summary>
public abstract class Window
{
    public delegate void LogicHandler(Window window, bool forward);

    public delegate void AnimationHandler(Window window, GUIAnimationContext animation);

    public delegate void ViewHandler(Window window);

    public delegate void VisibilityHandler(Window window, WindowVisibility visibility);

    /// <summary>
    /// The manager speaks of a window as visible or hidden under a popup; its logic hears the same as foreground
    /// or background.
    /// </summary>
    public enum WindowVisibility
    {
        Foreground = 0,
        Background = 1,
        visible = Foreground,
        hidden = Background,
    }

    #region Events
    public event LogicHandler OnPreShowWindowManager;
    public event LogicHandler OnPreHideWindowManager;
    public event AnimationHandler OnAnimationStartWindowManager;
    public event AnimationHandler OnAnimationEndWindowManager;
    public event ViewHandler OnShowWindowManager;
    public event ViewHandler OnHideWindowManager;
    public event VisibilityHandler OnVisibilityChangedWindowManager;

    public event LogicHandler OnPreShowExternal;
    public event LogicHandler OnPreHideExternal;
    public event AnimationHandler OnAnimationStartExternal;
    public event AnimationHandler OnAnimationEndExternal;
    public event ViewHandler OnShowExternal;
    public event ViewHandler OnHideExternal;
    public event VisibilityHandler OnVisibilityChangedExternal;

    public event LogicHandler OnPreShowLogic;
    public event LogicHandler OnPreHideLogic;
    public event AnimationHandler OnAnimationStartLogic;
    public event AnimationHandler OnAnimationEndLogic;
    public event ViewHandler OnShowLogic;
    public event ViewHandler OnHideLogic;
    public event VisibilityHandler OnVisibilityChangedLogic;
    #endregion

    private readonly List<GUIAnimation> animations;
    private WindowAnimator windowAnimator;
    private GUIAnimation playingAnimation;
    private Action animationEnded;

    /// <summary>
    /// The configuration the window was last shown or reconfigured with; a show without one keeps it.
    /// </summary>
    private WindowViewConfiguration configuration;

    protected Window(WindowData windowData)
    {
        WindowId = windowData.windowId;
        PrefabPath = windowData.prefabPath;
        ResetAtHide = windowData.resetAtHide;
        animations = windowData.animations ?? new List<GUIAnimation>();
        CurrentAnimation = GUIAnimationContext.None;
    }

    public WindowId WindowId { get; private set; }
    public string PrefabPath { get; private set; }
    public bool ResetAtHide { get; private set; }

    /// <summary>
    /// True from the moment the window starts to show until its hide has ended.
    /// </summary>
    public bool IsActive { get; private set; }

    public GUIAnimationContext CurrentAnimation { get; private set; }
    public GameObject GameObject { get; private set; }
    public WindowLogic WindowLogic { get; private set; }
    public WindowViewConfigurator WindowViewConfigurator { get; private set; }

    #region Load
    /// <summary>
    /// Takes the instance of the prefab, puts it under the canvas hidden, starts its logic and configures its
    /// view statically.
    /// </summary>
    public virtual void Load(GameObject go, GameObject canvas)
    {
        GameObject = go;
        go.transform.SetParent(canvas.transform, false);
        go.SetActive(false);

        WindowLogic = go.GetComponent<WindowLogic>();
        WindowViewConfigurator = go.GetComponent<WindowViewConfigurator>();
        windowAnimator = go.GetComponent<WindowAnimator>();
        if (windowAnimator != null)
        {
            windowAnimator.OnAnimationEnd += AnimatorAnimationEnded;
        }

        if (WindowLogic != null)
        {
            WindowLogic.Init(this);
        }

        if (WindowViewConfigurator != null)
        {
            WindowViewConfigurator.Window = this;
            WindowViewConfigurator.StaticConfigure();
        }
    }

    /// <summary>
    /// The objects the manager destroys when it unloads the window.
    /// </summary>
    public virtual List<UnityEngine.Object> GetObjectsToDestroy()
    {
        return new List<UnityEngine.Object> { GameObject };
    }

    public virtual void UnLoad()
    {
        if (WindowLogic != null)
        {
            WindowLogic.Terminate(this);
        }

        if (windowAnimator != null)
        {
            windowAnimator.OnAnimationEnd -= AnimatorAnimationEnded;
        }

        GameObject = null;
        WindowLogic = null;
        WindowViewConfigurator = null;
        windowAnimator = null;
        playingAnimation = null;
        animationEnded = null;
        IsActive = false;
        CurrentAnimation = GUIAnimationContext.None;
    }

    /// <summary>
    /// A window reset at hide comes back as new: it forgets the configuration it was shown with.
    /// </summary>
    public void PostReload()
    {
        configuration = null;
        CurrentAnimation = GUIAnimationContext.None;
    }
    #endregion

    #region Show and hide
    /// <summary>
    /// Shows the window over the others: configures its view, raises PreShow, plays the entry animation (the one
    /// for the window it comes from, else its general one) and raises Show when that has ended.
    /// </summary>
    public void Show(bool forward, Window referenceWindow, WindowViewConfiguration configuration)
    {
        IsActive = true;
        if (configuration != null)
        {
            this.configuration = configuration;
        }

        GameObject.transform.SetAsLastSibling();
        GameObject.SetActive(true);
        ConfigureView();

        Debugger.LogVerbose("Window: " + WindowId + " showing, forward: " + forward);
        RaisePreShow(forward);

        WindowId referenceId = referenceWindow != null ? referenceWindow.WindowId : WindowId.None;
        PlayAnimation(forward ? GUIAnimationContext.Entry : GUIAnimationContext.EntryReturning, GUIAnimationContext.Entry, referenceId, () =>
        {
            PlayLoop();
            RaiseShow();
        });
    }

    /// <summary>
    /// Raises PreHide, plays the exit animation (the one for the window that comes next, else its general one),
    /// then hides the window and raises Hide.
    /// </summary>
    public void Hide(bool forward, NavigationWindow nextWindow)
    {
        Debugger.LogVerbose("Window: " + WindowId + " hiding, forward: " + forward);
        RaisePreHide(forward);

        WindowId nextId = nextWindow != null ? nextWindow.WindowId : WindowId.None;
        PlayAnimation(forward ? GUIAnimationContext.Exit : GUIAnimationContext.ExitReturning, GUIAnimationContext.Exit, nextId, () =>
        {
            GameObject.SetActive(false);
            IsActive = false;
            RaiseHide();
        });
    }

    public void ReconfigureView(WindowViewConfiguration configuration)
    {
        this.configuration = configuration;
        ConfigureView();
    }

    public void SetVisibility(WindowVisibility visibility)
    {
        if (OnVisibilityChangedWindowManager != null) OnVisibilityChangedWindowManager(this, visibility);
        if (OnVisibilityChangedLogic != null) OnVisibilityChangedLogic(this, visibility);
        if (OnVisibilityChangedExternal != null) OnVisibilityChangedExternal(this, visibility);
    }

    public T GetWindowComponent<T>() where T : Component
    {
        return GameObject != null ? GameObject.GetComponent<T>() : null;
    }

    private void ConfigureView()
    {
        if (WindowViewConfigurator != null)
        {
            WindowViewConfigurator.Configure(configuration);
        }
    }
    #endregion

    #region Animations
    /// <summary>
    /// The animation for a context: the one made for the other window, else the window's general one. A
    /// returning context without an animation of its own uses the plain one.
    /// </summary>
    private GUIAnimation FindAnimation(GUIAnimationContext context, WindowId otherWindowId)
    {
        return animations.Find(a => a != null && a.animationContext == context && a.windowId == otherWindowId && otherWindowId != WindowId.None)
               ?? animations.Find(a => a != null && a.animationContext == context && a.windowId == WindowId.None);
    }

    private void PlayAnimation(GUIAnimationContext context, GUIAnimationContext plainContext, WindowId otherWindowId, Action ended)
    {
        GUIAnimation animation = FindAnimation(context, otherWindowId);
        if (animation == null && context != plainContext)
        {
            context = plainContext;
            animation = FindAnimation(context, otherWindowId);
        }

        GUIAnimationContext previousAnimation = CurrentAnimation;
        CurrentAnimation = context;
        playingAnimation = animation;
        animationEnded = ended;
        RaiseAnimationStart(context);

        if (animation != null && windowAnimator != null)
        {
            windowAnimator.Play(previousAnimation, animation);
        }
        else
        {
            // Nothing to play: the animation ends at once.
            AnimationEnded();
        }
    }

    /// <summary>
    /// Plays the window's loop animation, if it has one, once it is shown. A loop does not end.
    /// </summary>
    private void PlayLoop()
    {
        GUIAnimation loop = FindAnimation(GUIAnimationContext.Loop, WindowId.None);
        if (loop == null || windowAnimator == null)
        {
            return;
        }

        GUIAnimationContext previousAnimation = CurrentAnimation;
        CurrentAnimation = GUIAnimationContext.Loop;
        playingAnimation = loop;
        RaiseAnimationStart(GUIAnimationContext.Loop);
        windowAnimator.Play(previousAnimation, loop);
    }

    private void AnimatorAnimationEnded(GUIAnimation animation)
    {
        if (animation == playingAnimation && animationEnded != null)
        {
            AnimationEnded();
        }
    }

    private void AnimationEnded()
    {
        GUIAnimationContext context = CurrentAnimation;
        Action ended = animationEnded;
        playingAnimation = null;
        animationEnded = null;
        CurrentAnimation = GUIAnimationContext.None;
        RaiseAnimationEnd(context);
        if (ended != null)
        {
            ended();
        }
    }
    #endregion

    #region Raising the events
    // The manager hears first, so that its state (animating or not) is set when the logic and the listeners
    // act, except for Show and Hide. On Show it hears last, as it goes on to the next queued navigation. On Hide
    // it hears after the logic, as it unloads a popup and so ends its logic, and before the External set, whose
    // handler in the manager unsubscribes it from the window.
    private void RaisePreShow(bool forward)
    {
        if (OnPreShowWindowManager != null) OnPreShowWindowManager(this, forward);
        if (OnPreShowLogic != null) OnPreShowLogic(this, forward);
        if (OnPreShowExternal != null) OnPreShowExternal(this, forward);
    }

    private void RaisePreHide(bool forward)
    {
        if (OnPreHideWindowManager != null) OnPreHideWindowManager(this, forward);
        if (OnPreHideLogic != null) OnPreHideLogic(this, forward);
        if (OnPreHideExternal != null) OnPreHideExternal(this, forward);
    }

    private void RaiseAnimationStart(GUIAnimationContext context)
    {
        if (OnAnimationStartWindowManager != null) OnAnimationStartWindowManager(this, context);
        if (OnAnimationStartLogic != null) OnAnimationStartLogic(this, context);
        if (OnAnimationStartExternal != null) OnAnimationStartExternal(this, context);
    }

    private void RaiseAnimationEnd(GUIAnimationContext context)
    {
        if (OnAnimationEndWindowManager != null) OnAnimationEndWindowManager(this, context);
        if (OnAnimationEndLogic != null) OnAnimationEndLogic(this, context);
        if (OnAnimationEndExternal != null) OnAnimationEndExternal(this, context);
    }

    private void RaiseShow()
    {
        if (OnShowLogic != null) OnShowLogic(this);
        if (OnShowExternal != null) OnShowExternal(this);
        if (OnShowWindowManager != null) OnShowWindowManager(this);
    }

    private void RaiseHide()
    {
        if (OnHideLogic != null) OnHideLogic(this);
        if (OnHideWindowManager != null) OnHideWindowManager(this);
        if (OnHideExternal != null) OnHideExternal(this);
    }
    #endregion
}

/// <summary>
/// Pairs a window category with a delay; both are fixed after construction.
/// </summary>
public class MemoryManagement
{
    public MemoryManagement(WindowCategory category, float delay)
    {
        Category = category;
        Delay = delay;
    }
    public WindowCategory Category { get; private set; }
    public float Delay { get; private set; }

}
/// <summary>
/// Two instances are equal when they hold the very same Window instance and equal configurations.
/// </summary>
public class WindowAndConfiguration
{
    public WindowAndConfiguration(Window window, WindowViewConfiguration configuration)
    {
        Window = window;
        Configuration = configuration;
    }
    public Window Window { get; private set; }
    public WindowViewConfiguration Configuration { get; private set; }
    /**
     * Overrid
     */
    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;
        WindowAndConfiguration p = obj as WindowAndConfiguration;
        if ((object)p == null)
            return false;
        // The casts to object force a reference comparison, so an overloaded == on Window is not
        // used here.
        return ((object)p.Window == (object)Window) && (p.Configuration == Configuration);
    }
    public bool Equals(WindowAndConfiguration windowAndConfiguration)
    {
        // If parameter is null return false:
        if ((object)windowAndConfiguration == null)
            return false;
        // Return true if the fields match:
        return ((object)windowAndConfiguration.Window == (object)Window) && (windowAndConfiguration.Configuration == Configuration);
    }
    /// <summary>
    /// object.Equals handles null on either side before calling Equals, so the operator does not
    /// recurse into itself.
    /// </summary>
    public static bool operator ==(WindowAndConfiguration left, WindowAndConfiguration right)
    {
        return object.Equals(left, right);
    }
    public static bool operator !=(WindowAndConfiguration left, WindowAndConfiguration right)
    {
        return !object.Equals(left, right);
    }
}

/// <summary>
/// Equality compares the action and then the window pair through its == operator, which in turn
/// compares by window reference and configuration.
/// </summary>
public class WindowAndNavigationAction
{
    public WindowAndNavigationAction(NavigationAction navigationAction, WindowAndConfiguration windowAndConfiguration)
    {
        NavigationAction = navigationAction;
        WindowAndConfiguration = windowAndConfiguration;
    }
    public NavigationAction NavigationAction { get; private set; }
    public WindowAndConfiguration WindowAndConfiguration { get; private set; }
    /**
     * Overrid
     */
    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;
        WindowAndNavigationAction p = obj as WindowAndNavigationAction;
        if ((object)p == null)
            return false;
        return (p.NavigationAction == NavigationAction) && (p.WindowAndConfiguration == WindowAndConfiguration);
    }
    public override string ToString()
    {
        // Back is described without a window; NavigateTo and ClosePopup need a non-null pair, and any
        // other case prints the fallback text.
        if (NavigationAction == NavigationAction.NavigateTo && WindowAndConfiguration != null)
            return "NavigationAction : " + NavigationAction + " : " + WindowAndConfiguration.Window.WindowId;
        else if (NavigationAction == NavigationAction.Back)
            return "NavigationAction: Back";
        else if (NavigationAction == NavigationAction.ClosePopup && WindowAndConfiguration != null)
            return "NavigationAction : " + NavigationAction + " : " + WindowAndConfiguration.Window.WindowId;
        else
            return "Navigation Action ???";
    }
    public bool Equals(WindowAndNavigationAction windowAndNavigationAction)
    {
        // If parameter is null return false:
        if ((object)windowAndNavigationAction == null)
            return false;
        // Return true if the fields match:
        return (windowAndNavigationAction.NavigationAction == NavigationAction) && (windowAndNavigationAction.WindowAndConfiguration == WindowAndConfiguration);
    }
    public static bool operator ==(WindowAndNavigationAction left, WindowAndNavigationAction right)
    {
        return object.Equals(left, right);
    }
    public static bool operator !=(WindowAndNavigationAction left, WindowAndNavigationAction right)
    {
        return !object.Equals(left, right);
    }
}
/// <summary>
/// Public fields and Serializable let this pair be stored and edited as serialized data; it has no
/// equality overrides, so instances compare by reference.
/// </summary>
[Serializable]
public class WindowIdAndNavigationQueueAction
{
    public WindowId WindowId;
    public NavigationQueueAction QueueAction;
    public WindowIdAndNavigationQueueAction(WindowId windowId, NavigationQueueAction queueAction)
    {
        WindowId = windowId;
        QueueAction = queueAction;
    }
}
