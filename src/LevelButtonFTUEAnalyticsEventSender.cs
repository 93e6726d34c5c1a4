/*
 * Counts clicks on the level button for levelNumber in saved data, keyed by this GameObject's name
 * and the level. It sends when the saved count reaches times, so the count carries over between
 * sessions.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Maps.Bases;
using ObnoNex.Maps.Bases.Abstract;

public class LevelButtonFTUEAnalyticsEventSender : AbstractFTUEAnalyticsEventSender
{
	public int levelNumber;
	public int times = 1;

	private void Awake ()
	{
		AbstractLevelButton.OnButtonClicked += HandleOnButtonClicked;
	}

	private void OnDestroy ()
	{
		AbstractLevelButton.OnButtonClicked -= HandleOnButtonClicked;
	}

	private void HandleOnButtonClicked (int levelNumber)
	{
		// Only this level's clicks count. The handler stays attached, but the equality test sends
		// only at the exact count.
		if (levelNumber == this.levelNumber)
		{
			int currentTimes = GetCurrentTimes (levelNumber);
			currentTimes++;
			// The increment is saved before the comparison, so every click is kept even when it
			// does not send.
			SaveCurrentTimes (levelNumber, currentTimes);
			if (currentTimes == times)
			{
			    Send ();
			}
		}
	}

    private int GetCurrentTimes(int levelNumber)
    {
        return Singleton<DordaTo>.Instance.memoryCard.analytics.GetFTUELevelButtonTimes(gameObject.name, levelNumber);
    }

    private void SaveCurrentTimes(int levelNumber, int times)
    {
        Singleton<DordaTo>.Instance.memoryCard.analytics.SetFTUELevelButtonTimes(gameObject.name, levelNumber, times);
        // Writes the save file on each matching click.
        Singleton<DordaTo>.Instance.SaveGame();
    }
}
