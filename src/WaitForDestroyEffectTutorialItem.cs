/*
 * Keeps playing until a destroy effect of the configured type reports that it finished. The
 * handler filters events through IsTargetDestroyEffect and detaches itself on the first match.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Maps.Bases.Abstract;
using UnityEngine;

public class WaitForDestroyEffectTutorialItem : AbstractTutorialItem
{
    public TutorialLauncherDestroyEffect destroyEffectType;
    private bool tutorialFinished = false;

    protected override void OnDestroy()
    {
        // The event is static, so the handler is detached here if no matching effect arrived.
        DestroyEffect.OnDestroyEffectFinished -= HandleOnDestroyEffectFinished;
    }

    public override void PlayTutorial()
    {
        DestroyEffect.OnDestroyEffectFinished += HandleOnDestroyEffectFinished;
    }

    public override bool IsPlayingTutorial()
    {
        return !tutorialFinished;
    }

    private void HandleOnDestroyEffectFinished(DestroyEffect effect)
    {
        if (IsTargetDestroyEffect(effect))
        {
            DestroyEffect.OnDestroyEffectFinished -= HandleOnDestroyEffectFinished;
            tutorialFinished = true;
        }
    }

    private bool IsTargetDestroyEffect(DestroyEffect effect)
    {
        bool isTarget = false;

        // Only LINK_AND_DESTROY is mapped, so for any other configured type isTarget stays false.
        switch (destroyEffectType)
        {
            case TutorialLauncherDestroyEffect.LINK_AND_DESTROY:
                {
                    // This is a type test, so subclasses of LinkAndDestroyEffect also count.
                    if (effect is LinkAndDestroyEffect)
                    {
                        isTarget = true;
                    }
                    else
                    {
                        isTarget = false;
                    }
                }
                break;
        }

        return isTarget;
    }
}
