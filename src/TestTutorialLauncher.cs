/*
 * Plays the launcher's tutorial items on every frame in which the configured key, Y by default, is
 * pressed.
 */
using ElmeNex.Core.Utils;
using UnityEngine;
using UnityEngine.UI;

public class TestTutorialLauncher : AbstractTutorialLauncher
{
    public KeyCode key = KeyCode.Y;


    void Update()
    {
        if(Input.GetKeyDown(key))
        {
            PlayTutorialItems();
        }
    }
    
}
