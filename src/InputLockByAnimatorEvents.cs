/*
 * Lets animation events or other callers add and remove its configured lock context on
 * InputManager, which keeps input locked between the two calls.
 */
using DebugTools;
using ElmeNex.Core.Utils;
using UnityEngine;

public class InputLockByAnimatorEvents : MonoBehaviour
{
    public InputManagerLockContext lockContext;

    public void LockInputManager()
    {
        InputManager.Instance.AddLockContext(lockContext);
    }

    public void UnlockInputManager()
    {
        InputManager.Instance.RemoveLockContext(lockContext);
    }
}
