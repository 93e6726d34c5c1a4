using UnityEngine;
using DebugTools;

/// <summary>
/// Turns the debugger off when this object wakes.
/// </summary>
public class DisableDebugger : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        Debugger.Enabled = false;
    }
}
