/*
 * Works in two stages once the configured board is active. First it counts tutorial items as they
 * start to play. When the tutorialNumber-th item starts, it stops counting and listens for
 * sequential step completions instead. It sends on the first completion whose step and parent
 * index match. The tutorial group id passed with each step is not checked here.
 */
using System.Text.RegularExpressions;

public class FinishLevelTutorialStepFTUEAnalyticsEventSender : AbstractLevelFTUEAnalyticsEventSender
{
	public int tutorialNumber;
	public int stepNumber;

    /// <summary>
    /// Must equal the parentIndex passed with the step-finished event for a send to happen.
    /// </summary>
    public int parentIndex = 1;

    private int currentTutorialNumber;

    protected override void OnDestroy ()
    {
		base.OnDestroy ();
		TutorialsManager.OnPlayTutorialItem -= HandleOnPlayTutorialItem;
		SequentialTutorialItem.OnFinishStep -= HandleOnOnFinishStep;
    }

    protected override void LevelPlayLogic()
    {
        TutorialsManager.OnPlayTutorialItem += HandleOnPlayTutorialItem;
        currentTutorialNumber = 0;
    }

    private void HandleOnPlayTutorialItem (AbstractTutorialItem tutorialItem)
	{
        // With tutorialNumber 2, the first item only raises the count to 1; the second item
        // switches to listening for steps.
        currentTutorialNumber++;
        if (currentTutorialNumber == tutorialNumber)
        {
            TutorialsManager.OnPlayTutorialItem -= HandleOnPlayTutorialItem;
            SequentialTutorialItem.OnFinishStep += HandleOnOnFinishStep;
        }
    }

	/// <summary>
	/// The parameter shadows the field of the same name, so the field is read as this.parentIndex.
	/// </summary>
	private void HandleOnOnFinishStep (string tutorialGroupId, int step, int parentIndex)
	{
		if (step == stepNumber
            && parentIndex == this.parentIndex)
		{
		    SequentialTutorialItem.OnFinishStep -= HandleOnOnFinishStep;
		    Send ();
		}
	}

    private void GetLevelNumberFromName()
    {
        string name = gameObject.name;
        Match match = Regex.Match(name, @"\d+");
        string matchValue = match.Value;
        if (string.IsNullOrEmpty(matchValue))
        {
            return;
        }
        levelNumber = int.Parse(matchValue);
    }
}
