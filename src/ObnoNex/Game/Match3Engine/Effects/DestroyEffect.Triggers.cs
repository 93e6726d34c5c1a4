public abstract partial class DestroyEffect
{
	partial void TakeTriggerDestroyColor(AbstractTile owner)
	{
		TriggerTile trigger = owner as TriggerTile;
		// A zero destroyColor keeps the owner's tileColor, set just before by InitAndLaunchEffect.
		if (trigger != null && trigger.destroyColor != 0)
		{
			destroyColor = trigger.destroyColor;
		}
	}
}
