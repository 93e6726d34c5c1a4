/*
 * Tutorial trigger that fires once, after a link-and-destroy effect finishes without being
 * canceled. Prepare subscribes to the DestroyEffect finished and canceled events, and Release
 * unsubscribes from them. Effects of any other type are ignored. IsTimeToLaunch returns true on
 * the first poll after such a finish and false on every poll after that.
 */
using UnityEngine;

public class OnDroidPowerUpUsed : AbstractTutorialTrigger
{
	private bool triggerLaunched = false;
	private bool eventHandled = false;
	private bool canceled = false;

	public override void Prepare()
	{
		DestroyEffect.OnDestroyEffectFinished += HandleOnDestroyEffectFinished;
		DestroyEffect.OnDestroyEffectCanceled += HandleOnDestroyEffectCanceled;
	}

	public  override void Release()
	{
		DestroyEffect.OnDestroyEffectFinished -= HandleOnDestroyEffectFinished;
		DestroyEffect.OnDestroyEffectCanceled -= HandleOnDestroyEffectCanceled;
	}

    public override bool IsTimeToLaunch()
    {
        if (eventHandled && !triggerLaunched)
        {
            triggerLaunched = true;
            return true;
        }

        return false;
    }

	void HandleOnDestroyEffectCanceled(DestroyEffect effect)
	{
		LinkAndDestroyEffect linkEffect = effect as LinkAndDestroyEffect;
		if (linkEffect == null)
			return;

		canceled = true;
	}

	void HandleOnDestroyEffectFinished(DestroyEffect effect)
	{
		LinkAndDestroyEffect linkEffect = effect as LinkAndDestroyEffect;
		if (linkEffect == null)
			return;

		// A cancel only suppresses the next finish; the flag is cleared here, so a later finish
		// with no cancel still counts.
		if (!canceled)
		{
			eventHandled = true;
		}

		canceled = false;
	}
}
