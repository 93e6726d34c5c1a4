/*
 * Exposes static actions signalling that win or lose animations ended.
 */
using System;
using UnityEngine;

public abstract class AbstractAnimationEvents : MonoBehaviour {

	#region EVENTS
	public static Action OnWinAnimationEnded;
	public static Action OnLoseAnimationEnded;
	#endregion
}
