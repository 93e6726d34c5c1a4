using System;

/// <summary>
/// Plays the tutorial items once, when a finished destroy effect matches the kind chosen in
/// destroyEffectType. IsTargetDestroyEffect maps the enum value to a type check on the effect.
/// LINK_AND_DESTROY is the one mapped case and matches LinkAndDestroyEffect and its subclasses.
/// </summary>
public class OnDestroyEffectFinishedTutorialLauncher : AbstractTutorialLauncher
{

    public TutorialLauncherDestroyEffect destroyEffectType;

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
        if (IsTargetDestroyEffect(effect))
        {
            DestroyEffect.OnDestroyEffectFinished -= HandleOnDestroyEffectFinished;

            PlayTutorialItems();
        }
    }

    private Boolean IsTargetDestroyEffect(DestroyEffect effect)
    {
        // Any enum value without a case leaves this false, so the launcher never fires for it.
        Boolean isTargetDestroyEffect = false;

        switch (destroyEffectType)
        {
            case TutorialLauncherDestroyEffect.LINK_AND_DESTROY:
                if (effect is LinkAndDestroyEffect)
                {
                    isTargetDestroyEffect = true;
                }
                else
                {
                    isTargetDestroyEffect = false;
                }
                break;
        }

        return isTargetDestroyEffect;
    }
}
