/*
 * Base for helpers that keep a reference to the animator they serve.
 */
using ObnoNex.Utils;
using UnityEngine;

public class AnimHelper {

	protected CharacterAnimator characterAnimator;

	public virtual void Init(CharacterAnimator charAnimator)
	{
		characterAnimator = charAnimator;
	}

}
