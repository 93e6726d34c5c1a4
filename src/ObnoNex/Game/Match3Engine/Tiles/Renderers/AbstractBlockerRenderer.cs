using UnityEngine;

/// <summary>
/// The graphics of a blocker: each kind shows its hits, its regrowth and the warning one turn
/// before it regrows.
/// </summary>
public abstract class AbstractBlockerRenderer : TileSpriteRenderer
{
	public const string ONE_TURN_FROM_REGENERATING_TRIGGER = "OneTurnFromRegenerating";

	public abstract void HitBlocker();

	public abstract void RegenBlocker();

	/// <summary>
	/// Shows a new number of layers without playing a hit or a regrowth.
	/// </summary>
	public abstract void SilentChangeOfLayers(int newLayers);

	/// <summary>
	/// Plays the warning that the blocker regrows next turn on the renderer's animator.
	/// </summary>
	public virtual void OneTurnFromRegenerating()
	{
		Animator animator = GetComponentInChildren<Animator>();
		if (animator != null)
		{
			animator.SetTrigger(ONE_TURN_FROM_REGENERATING_TRIGGER);
		}
	}
}
