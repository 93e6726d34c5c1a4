/*
 * GUIInput whose action invokes a configurable UnityEvent and then sends a click audio event.
 * Start optionally adds multitouch and open-popup restrictions.
 */
using System;
using ElmeNex.Core.Utils;
using UnityEngine;
using UnityEngine.Events;

public class InputUnityAction : GUIInput
{
    public UnityEvent action;
    public bool multiTouchRestriction = true;
    public bool popUpOpenRestriction;

    public String clickAudioEvent;

    public class MultitouchRestriction : InputManager.InputRestriction
    {
        public override bool CheckRestriction()
        {
            // Two or more simultaneous touches block the input.
            return Input.touchCount <= 1;
        }
    }

    public class PopUpOpenRestriction : InputManager.InputRestriction
    {
        public override bool CheckRestriction()
        {
            // The input is blocked while any popup is open.
            return WindowManager.Instance.CurrentPopup == null;
        }
    }

    public override void Action()
    {
        this.action.Invoke();
        AudioEventsBroadcaster.SendAudioEvent(clickAudioEvent);
    }

    public override void Start()
    {
        // This must run first because base.Start replaces the restrictions list.
        base.Start();

        if (multiTouchRestriction)
        {
            restrictions.Add(new MultitouchRestriction());
        }

        if (popUpOpenRestriction)
        {
            restrictions.Add(new PopUpOpenRestriction());
        }
    }
}
