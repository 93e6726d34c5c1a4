/*
 * At Start, initializes the window manager with the chosen first window, then limits debugger
 * logging to errors.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using DebugTools;

public class InitWindowManager : MonoBehaviour
{
    public WindowId initWindow;

    private void Start()
    {
        WindowManager.Instance.Init(initWindow, new Vector3(0f, 10000f, 0f), null, 1);
        Debugger.LogLevel = LogLevel.Error;
    }
}
