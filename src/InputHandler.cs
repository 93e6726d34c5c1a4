/*
 * Argument types for EventHandler-style input events. One wraps a Gesture, one a FingerEvent, one
 * a UI interaction with its sender, optional target and drag delta, and one the on/off state of
 * touch input. Each constructor only stores its arguments.
 */
using System;
using UnityEngine;

public class InputEventArgs : EventArgs
{
	public Gesture gesture;

	public InputEventArgs(Gesture _gesture)
	{
		gesture = _gesture;
	}
}

public class InputFingerEventArgs : EventArgs
{
	public FingerEvent fingerEvent;

	public InputFingerEventArgs(FingerEvent _fingerEvent)
	{
		fingerEvent = _fingerEvent;
	}
}

public class UIInputEventArgs : EventArgs
{
	public GameObject sender;
	public GameObject target;
	public Vector2 dragDelta;

	public UIInputEventArgs(GameObject _sender, GameObject _target = null, Vector2 _dragDelta = default(Vector2))
	{
		sender = _sender;
		target = _target;
		dragDelta = _dragDelta;
	}
}

public class TouchesEnabledEventArgs : EventArgs
{
	public bool enabled;

	public TouchesEnabledEventArgs(bool _enabled)
	{
		enabled = _enabled;
	}
}
