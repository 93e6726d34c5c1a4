/*
 * Polls the screen size every frame and raises a static event with the derived orientation
 * whenever width or height changes.
 */
using System;
using UnityEngine;
using ElmeNex.Core.Utils;

public class OrientationListener : PersistentSingleton<OrientationListener>
{
    private int screenWidth;
    private int screenHeight;

    public static event Action<ScreenOrientation> OnOrientationChanged;

    void Awake()
    {
        screenWidth = Screen.width;
        screenHeight = Screen.height;
    }

    void Update()
    {
        // Any size change fires the event, even one that keeps the orientation.
        if (Screen.width != screenWidth || Screen.height != screenHeight)
        {
            screenWidth = Screen.width;
            screenHeight = Screen.height;

            if (OnOrientationChanged!=null)
            {
                OnOrientationChanged(GetCurrentOrientation());
            }
        }
    }
    
    public ScreenOrientation GetCurrentOrientation()
    {
        // A square screen counts as Portrait, e.g. 1080x1080.
        return Screen.width>Screen.height ? ScreenOrientation.Landscape : ScreenOrientation.Portrait;
    }
}
