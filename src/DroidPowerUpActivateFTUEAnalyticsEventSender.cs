/// <summary>
/// After the configured board becomes active, counts finished destroy effects of the
/// link-and-destroy kind only. It sends, and stops listening, when that count reaches times;
/// reaching the board again resets the count to zero.
/// </summary>
public class DroidPowerUpActivateFTUEAnalyticsEventSender : AbstractLevelFTUEAnalyticsEventSender
{
    public int times = 1;

    private int currentTime;

    protected override void OnDestroy()
    {
        base.OnDestroy();
        DestroyEffect.OnDestroyEffectFinished -= HandleOnDestroyEffectFinished;
    }

    protected override void LevelPlayLogic()
    {
        DestroyEffect.OnDestroyEffectFinished += HandleOnDestroyEffectFinished;
        currentTime = 0;
    }

    private void HandleOnDestroyEffectFinished(DestroyEffect effect)
    {
        // Other effect types fail the cast and are ignored without counting.
        LinkAndDestroyEffect linkEffect = (effect as LinkAndDestroyEffect);
        if (linkEffect == null)
        {
            return;
        }
        currentTime++;
        if (currentTime == times)
        {
            DestroyEffect.OnDestroyEffectFinished -= HandleOnDestroyEffectFinished;
            Send();
        }
    }
}
