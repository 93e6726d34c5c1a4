/// <summary>
/// Once the configured board becomes active, waits for the next win, removes its listener and sends
/// once.
/// </summary>
public class LevelWinFTUEAnalyticsEventSender : AbstractLevelFTUEAnalyticsEventSender
{
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		Match3Logic.OnWinGame -= HandleOnWinGame;
	}

	protected override void LevelPlayLogic ()
	{
		Match3Logic.OnWinGame += HandleOnWinGame;
	}

	private void HandleOnWinGame ()
	{
		Match3Logic.OnWinGame -= HandleOnWinGame;
		Send ();
	}
}
