/*
 * While playing, sets disableAnimation on each RewardBehaviour passed to the before-execute event.
 * The step finishes when the reward controller reports that rewards are completed. Both static
 * handlers stay attached until the item is destroyed.
 */
using ElmeNex.Core.Utils;
using ObnoNex.RewardsSystem;

/// <summary>
/// This class disables the animation on the rewards you give after it is called.
/// </summary>
public class DisableRewardAnimationTutorialItem : AbstractTutorialItem
{
    private bool finished = false;
    
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // These events are static, so they must be detached here or they would keep calling into a
        // destroyed item.
        RewardController.OnRewardsCompleted -= HandleOnRewardsCompleted;
        RewardController.OnBeforeExecute -= HandleOnBeforeExecute;
    }

    public override void PlayTutorial()
    {
        RewardController.OnBeforeExecute += HandleOnBeforeExecute;
        RewardController.OnRewardsCompleted += HandleOnRewardsCompleted;
    }

    public override bool IsPlayingTutorial()
    {
        return !finished;
    }
    
    private void HandleOnBeforeExecute(RewardBehaviour rewardBehaviour)
    {
        rewardBehaviour.disableAnimation = true;
    }

    private void HandleOnRewardsCompleted()
    {
        finished = true;
    }
}
