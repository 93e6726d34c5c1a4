/// <summary>
/// The part of the hub that combines trigger tiles (it needs the trigger tiles).
/// </summary>
public partial class Match3Manager
{
	public TriggersCombinedController triggersCombinedController;

	partial void FindTriggerParts()
	{
		if (triggersCombinedController == null)
		{
			triggersCombinedController = GetComponentInChildren<TriggersCombinedController>();
		}
	}
}
