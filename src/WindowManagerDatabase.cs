using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class is in charge of contain all the data needed by the window manager
/// </summary>
[Serializable]
public class WindowManagerDatabase : ScriptableObject
{
    /// <summary>
    /// Reference to GameObject that will contain all windows
    /// </summary>
    public GameObject canvas;
    
    /// <summary>
    /// List that contains all the windows el carry the window manager.
    /// </summary>
    public List<WindowData> WindowsData = new List<WindowData>();
}
