/// <summary>
/// Sends once on the first sequential step completion where the group id without "(Clone)" matches
/// and the step and parent index equal the configured values.
/// </summary>
public class FinishTutorialStepFTUEAnalyticsEventSender : AbstractFTUEAnalyticsEventSender
{
	public string tutorialGroupId;
	public int stepNumber;

    public int parentIndex = 1;

	private void Awake ()
	{
		SequentialTutorialItem.OnFinishStep += HandleOnOnFinishStep;
	}

	private void OnDestroy ()
	{
		SequentialTutorialItem.OnFinishStep -= HandleOnOnFinishStep;
	}

	private void HandleOnOnFinishStep (string tutorialGroupId, int step, int parentIdex)
	{
		// Instantiated tutorial objects carry a "(Clone)" suffix; removing it makes them match the
		// configured id.
		string cleanId = tutorialGroupId.Replace("(Clone)", string.Empty);
		if (cleanId == this.tutorialGroupId
			&& step == stepNumber && parentIdex == parentIndex)
		{
            SequentialTutorialItem.OnFinishStep -= HandleOnOnFinishStep;
            Send ();
        }
	}
}
