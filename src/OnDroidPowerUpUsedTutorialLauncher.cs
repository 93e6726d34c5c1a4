/// <summary>
/// Plays the tutorial items once, after the first LinkAndDestroyEffect, or subclass, finishes. The
/// `as` cast gives null for any other effect, and those are ignored.
/// </summary>
public class OnDroidPowerUpUsedTutorialLauncher : AbstractTutorialLauncher
{
    private void Awake()
    {
        DestroyEffect.OnDestroyEffectFinished += HandleOnDestroyEffectFinished;
    }

    private void OnDestroy()
    {
        DestroyEffect.OnDestroyEffectFinished -= HandleOnDestroyEffectFinished;
    }

    private void HandleOnDestroyEffectFinished(DestroyEffect effect)
    {
        LinkAndDestroyEffect linkEffect = effect as LinkAndDestroyEffect;

        if (linkEffect == null)
            return;

        DestroyEffect.OnDestroyEffectFinished -= HandleOnDestroyEffectFinished;

        PlayTutorialItems();
    }
}
