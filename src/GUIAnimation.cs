/*
 * Serializable record that ties an animation clip to a context, delay, duration and window; the
 * three-argument constructor leaves delay at 0 and sets the window to WindowId.None.
 * GetGUIAnimationName joins the enum names with an underscore, giving for example
 * "<context>_None".
 */
using System;
using UnityEngine;
using ObnoNex.UI.Windows;

[Serializable]
public class GUIAnimation
{
	public GUIAnimationContext animationContext;
	public AnimationClip animation;
	public float delay;
	public float duration;
	public WindowId windowId;

	public GUIAnimation(GUIAnimationContext animationContext, AnimationClip animation, float duration)
	{
		this.animationContext = animationContext;
		this.animation = animation;
		this.duration = duration;
		this.windowId = WindowId.None;
	}

	public GUIAnimation(GUIAnimationContext animationContext, AnimationClip animation, float delay, float duration, WindowId windowId)
	{
		this.animationContext = animationContext;
		this.animation = animation;
		this.delay = delay;
		this.duration = duration;
		this.windowId = windowId;
	}

	public string GetGUIAnimationName()
	{
		return animationContext + "_" + windowId;
	}
}
