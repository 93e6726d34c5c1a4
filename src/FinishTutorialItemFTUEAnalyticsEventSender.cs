/// <summary>
/// Sends once when a tutorial item stops and its id, with "(Clone)" removed, equals
/// tutorialGroupId; it then stops listening.
/// </summary>
public class FinishTutorialItemFTUEAnalyticsEventSender : AbstractFTUEAnalyticsEventSender
{
    public string tutorialGroupId;

    private void Awake()
    {
        TutorialsManager.OnStopTutorialItem += HandleOnStopTutorialItem;
    }

    private void OnDestroy()
    {
        TutorialsManager.OnStopTutorialItem -= HandleOnStopTutorialItem;
    }

    private void HandleOnStopTutorialItem(AbstractTutorialItem tutorialItem)
    {
        string tutorialId = tutorialItem.ItemId;
        // Unity appends "(Clone)" to instantiated object names, so removing it lets clones match
        // the configured id.
        string cleanId = tutorialId.Replace("(Clone)", string.Empty);
        if (cleanId == tutorialGroupId)
        {
            TutorialsManager.OnStopTutorialItem -= HandleOnStopTutorialItem;
            // Unity's overloaded null check makes a destroyed object compare equal to null, so
            // that case logs an error instead of sending.
            if (gameObject != null)
            {
                Send();
            }
            else
            {
                UnityEngine.Debug.LogError("FinishTutorialItemFTUEAnalyticsEventSender, item ID " + tutorialId + " group id " + cleanId + ": Gameobject is null");
            }
        }
    }
}
