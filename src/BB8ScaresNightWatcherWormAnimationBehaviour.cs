using ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory;
using UnityEngine;

/// <summary>
/// The night watcher's animation when BB-8 is in the layout: each time the worm comes out of its
/// tunnel, BB-8 (the actor of bb8Loader) plays scareTrigger.
/// </summary>
public class BB8ScaresNightWatcherWormAnimationBehaviour : NightWatcherAloneAnimationBehaviour
{
    [Header("BB-8")]
    public ActorLoader bb8Loader;
    public string scareTrigger = "ScareLeft";

    protected AbstractIdleActorController bb8Controller;

    protected override void Awake()
    {
        base.Awake();
        if (bb8Loader != null)
        {
            bb8Loader.OnLoadedActor += HandleOnBB8Loaded;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (bb8Loader != null)
        {
            bb8Loader.OnLoadedActor -= HandleOnBB8Loaded;
        }
    }

    void HandleOnBB8Loaded(GameObject _instance)
    {
        bb8Controller = _instance.GetComponent<AbstractIdleActorController>();
    }

    protected override void OnNightWatcherOut()
    {
        base.OnNightWatcherOut();
        if (bb8Controller != null && bb8Controller.myAnimator != null)
        {
            bb8Controller.myAnimator.SetTrigger(scareTrigger);
        }
    }
}
