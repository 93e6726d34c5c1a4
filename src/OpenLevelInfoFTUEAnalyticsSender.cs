/*
 * Listens to level-info openings from both heroic and normal level buttons and sends once for
 * levelNumber, then detaches from both events.
 */
using ObnoNex.Maps.Bases;

public class OpenLevelInfoFTUEAnalyticsSender : AbstractFTUEAnalyticsEventSender
{
    public int levelNumber;

	private void Awake ()
	{
		HeroicLevelButton.OnOpenedLevelInfo += HandleOnButtonClicked;
		LevelButton.OnOpenedLevelInfo += HandleOnButtonClicked;
	}

	private void OnDestroy ()
	{
		HeroicLevelButton.OnOpenedLevelInfo -= HandleOnButtonClicked;
		LevelButton.OnOpenedLevelInfo -= HandleOnButtonClicked;
	}

	private void HandleOnButtonClicked (int levelNumber)
	{
		if (levelNumber == this.levelNumber)
		{
		    HeroicLevelButton.OnOpenedLevelInfo -= HandleOnButtonClicked;
		    LevelButton.OnOpenedLevelInfo -= HandleOnButtonClicked;
            Send ();
		}
	}
}
