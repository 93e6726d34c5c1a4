/*
 * Plays the custom map actions queued on the flow manager controller and waits until each one
 * reports its key through the static completion event. Action locks map input, records every
 * queued key, then invokes their Unity events. Each report removes one key, and when none remain
 * the handler unsubscribes, clears the queue, unlocks input and completes.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Maps;

public class MapAnimation : FlowAction
{
    private List<string> animationsPlaying = new List<string>();

    public MapAnimation()
    {

    }

    protected override void Init()
    {
        // Clearing here drops keys left from an earlier run that would otherwise hold the step
        // open.
        animationsPlaying.Clear();
    }

    protected override bool CheckCondition()
    {
        return Singleton<DordaTo>.Instance.flowManagerController.QueuedCustomActions.Count != 0;
    }

    protected override void Action()
    {
        CustomActionEnterMapListener.OnActionCompleted += OnCustomActionCompleted;
        Singleton<InputManager>.Instance.AddLockContext(InputManagerLockContext.MapFlowAction);

        // The queue is copied so invoked events that change it do not disturb the two loops.
        List<CustomActionEnterMapListener.CustomActionEnterMap> queued = new List<CustomActionEnterMapListener.CustomActionEnterMap>(Singleton<DordaTo>.Instance.flowManagerController.QueuedCustomActions);
        foreach (CustomActionEnterMapListener.CustomActionEnterMap cam in queued)
        {
            // Every key is added before any Invoke, so a synchronous completion finds it to remove. Keys
            // that are duplicated or never reported keep the step waiting.
            animationsPlaying.Add(cam.custom_action_key);
        }
        foreach (CustomActionEnterMapListener.CustomActionEnterMap cam in queued)
        {
            cam.unityEvent.Invoke();
        }
    }

    private void OnCustomActionCompleted(string s)
    {
        // An unknown key removes nothing but still triggers the end check.
        animationsPlaying.Remove(s);
        CheckEndCondition();
    }

    private void CheckEndCondition()
    {
        if (animationsPlaying.Count == 0) // Animation Completed
        {
            CustomActionEnterMapListener.OnActionCompleted -= OnCustomActionCompleted;
            Singleton<DordaTo>.Instance.flowManagerController.ClearQueuedCustomActions();
            Singleton<InputManager>.Instance.RemoveLockContext(InputManagerLockContext.MapFlowAction);
            ActionCompleted();
        }
    }
}
