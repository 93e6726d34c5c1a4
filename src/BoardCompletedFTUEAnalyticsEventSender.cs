/// <summary>
/// Once the configured board becomes active, waits for the next end-of-board event, removes its
/// listener so it reports once, then sends.
/// </summary>
public class BoardCompletedFTUEAnalyticsEventSender : AbstractLevelFTUEAnalyticsEventSender
{
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		Match3Logic.OnEndBoard -= HandleOnEndBoard;
	}

	protected override void LevelPlayLogic ()
	{
		Match3Logic.OnEndBoard += HandleOnEndBoard;
	}

	private void HandleOnEndBoard ()
	{
		Match3Logic.OnEndBoard -= HandleOnEndBoard;
		Send ();
	}
}
