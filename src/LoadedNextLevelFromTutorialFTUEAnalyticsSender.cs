/*
 * Sends once when the tutorial level loader reports loading the next level with the configured
 * number; the number can come from the object name.
 */
using System.Text.RegularExpressions;

public class LoadedNextLevelFromTutorialFTUEAnalyticsSender : AbstractFTUEAnalyticsEventSender
{
    public int levelNumber;
    public bool getLevelFromGameObjectName = true;

	private void Awake ()
	{
        if (getLevelFromGameObjectName)
        {
            GetLevelNumberFromName();
        }
        UITutorialLevelLoader.OnLoadedNextLevel += HandleOnLoadedNextLevel;
	}

	private void OnDestroy ()
	{
		UITutorialLevelLoader.OnLoadedNextLevel -= HandleOnLoadedNextLevel;
	}

	private void HandleOnLoadedNextLevel (int levelNumber)
	{
		if (levelNumber == this.levelNumber)
		{
		    UITutorialLevelLoader.OnLoadedNextLevel -= HandleOnLoadedNextLevel;
		    Send();
		}
	}

    private void GetLevelNumberFromName()
    {
        string name = gameObject.name;
        // Uses the first run of digits in the name, so "Next12" gives 12; without digits the
        // inspector value stays.
        Match match = Regex.Match(name, @"\d+");
        string matchValue = match.Value;
        if (string.IsNullOrEmpty(matchValue))
        {
            return;
        }
        levelNumber = int.Parse(matchValue);
    }
}
