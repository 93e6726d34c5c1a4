/*
 * Counts play presses from the level info popup for levelNumber. The count is saved under this
 * GameObject's name and the level, so it builds up across sessions. The sender sends once the
 * saved count reaches times. The level can be taken from the first digits in the object name.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;
using System.Text.RegularExpressions;

public class LevelPlayFTUEAnalyticsEventSender : AbstractFTUEAnalyticsEventSender
{
    public int levelNumber;
    public bool getLevelFromGameObjectName = true;
    public int times = 1;

	private void Awake ()
	{
        if (getLevelFromGameObjectName)
        {
            GetLevelNumberFromName();
        }
        LevelInfoPopUpWindowView.OnPlayLevel += HandleOnPlayLevel;
	}

	private void OnDestroy ()
	{
		LevelInfoPopUpWindowView.OnPlayLevel -= HandleOnPlayLevel;
	}

	private void HandleOnPlayLevel (int levelNumber)
	{
		if (levelNumber == this.levelNumber)
		{
			// Reads the saved count, adds one and saves it before comparing; with times 3 and a
			// saved 2, this press saves 3 and sends.
			int currentTimes = GetCurrentTimes (levelNumber);
			currentTimes++;
			SaveCurrentTimes (levelNumber, currentTimes);
			if (currentTimes == times)
			{
				// Stops listening after sending, so later presses in this session are not counted.
				LevelInfoPopUpWindowView.OnPlayLevel -= HandleOnPlayLevel;
				Send ();
			}
		}
	}

    private int GetCurrentTimes(int levelNumber)
    {
        return Singleton<DordaTo>.Instance.memoryCard.analytics.GetFTUEPlayButtonTimes(gameObject.name, levelNumber);
    }

    private void SaveCurrentTimes(int levelNumber, int times)
    {
        Singleton<DordaTo>.Instance.memoryCard.analytics.SetFTUEPlayButtonTimes(gameObject.name, levelNumber, times);
        Singleton<DordaTo>.Instance.SaveGame();
    }

    private void GetLevelNumberFromName()
    {
        string name = gameObject.name;
        // Only the first digit run counts, so "Step2Level5" gives 2; a name without digits keeps
        // the inspector value.
        Match match = Regex.Match(name, @"\d+");
        string matchValue = match.Value;
        if (string.IsNullOrEmpty(matchValue))
        {
            return;
        }
        levelNumber = int.Parse(matchValue);
    }
}
