/*
 * Persistent singleton that decides whether GUIInput actions run. It keeps a set of active lock
 * contexts, and input is locked whenever that set is not empty. Each add or remove recomputes
 * State and raises OnStateChanged. WindowManager readiness feeds the WindowManagerAnimating
 * context, so input stays locked while the window manager is not ready.
 */
using System;
using System.Collections.Generic;
using DebugTools;
using ElmeNex.Core.Utils;
using ObnoNex;
using UnityEngine;

public class InputManager : PersistentSingleton<InputManager>
{
    public delegate void InputManagerStateHandler(InputManagerState state);
    
    public enum InputManagerState
    {
        WaitingForInput,
        InputLocked
    }

    private InputManagerState _state;
    public InputManagerState State
    {
        get { return _state; }
        private set
        {
            _state = value;
            // This fires on every assignment, even when the state does not change, because
            // CheckContext reassigns State on each add or remove.
            if (OnStateChanged != null)
            {
                OnStateChanged(State);
            }
        }
    }

    public event InputManagerStateHandler OnStateChanged;
    public List<InputManagerLockContext> LockedContexts { get; private set; }

    public abstract class InputRestriction
    {
        public string lockedMessage;
        public abstract bool CheckRestriction();

        public void ShowLockedMessage()
        {
            Debugger.LogWarning(lockedMessage);
        }
    }

    void Awake()
    {
        LockedContexts = new List<InputManagerLockContext>();
        WindowManager.Instance.OnStateChanged += WindowManagerStateChanged;
    }

    /// <summary>
    /// When the window manager is ready, its animating lock is released. When it is not ready, that
    /// lock is added.
    /// </summary>
    private void WindowManagerStateChanged(bool isReady)
    {
        if (isReady)
        {
            RemoveLockContext(InputManagerLockContext.WindowManagerAnimating);
        }
        else
        {
            AddLockContext(InputManagerLockContext.WindowManagerAnimating);
        }
    }

    public void RegisterInput(GUIInput input)
    {
        switch(State)
        {
            case InputManagerState.WaitingForInput:
                Debugger.LogVerbose("Executing input action for: " + input.name);
                
                // Inputs that fail a restriction are dropped silently, except for the
                // restriction's logged message.
                if (CheckAllCustomRestrictions(input))
                {
                    input.Action();
                }
                break;

            case InputManagerState.InputLocked:
                Debugger.LogInfo("Input locked");
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private bool CheckAllCustomRestrictions(GUIInput input)
    {
        var restrictionResult = true;
        
        // An empty list returns true. Evaluation stops at the first failure. For example, with [A
        // passes, B fails, C], only B's message is shown, C is never checked, and the result is
        // false.
        foreach (InputRestriction restriction in input.restrictions)
        {
            var currentRestrictionResult = restriction.CheckRestriction();
            restrictionResult = restrictionResult && currentRestrictionResult; //Note the lazy evutation

            if (!currentRestrictionResult)
            {
                restriction.ShowLockedMessage();
                break;
            }
        }

        return restrictionResult;
    }

    public void AddLockContext(InputManagerLockContext context)
    {
        // Duplicate adds are ignored, so one remove clears a context however many times it was
        // added. For example, adding X twice and removing X once leaves input unlocked.
        if (!LockedContexts.Contains(context))
        {
            Debugger.LogDebug("Lock context added: " + context);
            LockedContexts.Add(context);
        }
        else
        {
            Debugger.LogDebug("Lock context: " + context + " was already active.");
        }
        
        // The state is recomputed even when nothing changed.
        CheckContext();
    }

    public void RemoveLockContext(InputManagerLockContext context)
    {
        if (LockedContexts.Contains(context))
        {
            Debugger.LogDebug("Lock context removed: " + context);
            LockedContexts.Remove(context);
            
        }
        else
        {
            // Removing a context that is not active only logs and leaves the set unchanged.
            Debugger.LogInfo("Lock context: " + context + " wasn't active.");
        }
        
        CheckContext();
    }

    void CheckContext()
    {
        if (LockedContexts.Count == 0)
        {
            State = InputManagerState.WaitingForInput;
            Debugger.LogDebug("Waiting for input");
        }
        else
        {
            State = InputManagerState.InputLocked;
            Debugger.LogDebug("Locked");
        }
    }
}
