using DebugTools;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Loaded from a Resources asset named WindowManagerSettings by WindowManagerSettingsManager.
/// stopAllCoroutines and cancelAllInvokes are read by WindowLogic.Terminate each time a logic is
/// terminated, so changing them affects every window.
/// </summary>
public class WindowManagerSettings : ScriptableObject
{
    // Database path variables
    public string databasePath;
    public string databaseFullPath;

    /// <summary>
    /// The folder where its resource the flow chart parameters
    /// </summary>
    public string flowChartPath;

    /// <summary>
    /// The file where its resource the flow chart parameters
    /// </summary>
    public string flowChartFullPath;

    /// <summary>
    /// The prefab to be used as canvas
    /// </summary>
    public string canvasPath;

    /// <summary>
    /// The GuiResource full path
    /// </summary>
    public string canvasFullPath;

    /// <summary>
    /// The windows path
    /// </summary>
    public string windowsPath;
    
    //Common animations
    public string animationCommonNavigationPath;

    public string animationCommonPopupPath;

    public string animationsSubfolderName;

    /// <summary>
    /// The duration for navigation animations by default if it's none.
    /// </summary>
    public float navigationDefaultDuration;

    /// <summary>
    /// The duration for popups animations by default if it's none.
    /// </summary>
    public float popupDefaultDuration;

    /// <summary>
    /// Should the window manager stop all coroutines when hiding the window?
    /// </summary>
    public bool stopAllCoroutines;

    /// <summary>
    /// Should the window manager cancel all invokes when hiding the window?
    /// </summary>
    public bool cancelAllInvokes;
}
