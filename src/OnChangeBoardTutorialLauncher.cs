/// <summary>
/// Plays the tutorial items the first time the active board changes to one whose levelPosition
/// matches, then stops listening.
/// </summary>
public class OnChangeBoardTutorialLauncher : AbstractTutorialLauncher
{
    public int levelPosition;

    private void Awake()
    {
        AbstractMatch3Loader.OnActiveBoardChange += HandleOnActiveBoardChange;
    }

    private void OnDestroy()
    {
        AbstractMatch3Loader.OnActiveBoardChange -= HandleOnActiveBoardChange;
    }

    private void HandleOnActiveBoardChange(Board activeBoard)
    {
        // A levelPosition of -1 acts as a wildcard, so any board change triggers.
        if (levelPosition == -1 || activeBoard.levelPosition == levelPosition)
        {
            AbstractMatch3Loader.OnActiveBoardChange -= HandleOnActiveBoardChange;
            PlayTutorialItems();
        }
    }
}
