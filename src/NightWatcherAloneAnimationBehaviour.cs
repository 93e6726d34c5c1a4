using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using UnityEngine;

/// <summary>
/// Animates the night watcher (the worm a TunnelThroughBoardBehaviour moves) of the character it
/// sits on. The worm is out of sight until it digs in; at the start of each action it dives again
/// and the character's turn counter and panel are held until the action is over (the tunnel
/// behaviour leaves that to its animation behaviour).
/// </summary>
public class NightWatcherAloneAnimationBehaviour : MonoBehaviour
{
    [Header("Night watcher")]
    public GameObject nightWatcherObject;

    protected AbstractBaseBehaviour behaviour;

    protected virtual void Awake()
    {
        behaviour = GetComponent<AbstractBaseBehaviour>();
        if (behaviour != null)
        {
            behaviour.animationBehaviour = this;
        }

        AbstractBaseBehaviour.OnActionStarted += HandleOnActionStarted;
        AbstractBaseBehaviour.OnActionFinished += HandleOnActionFinished;
    }

    protected virtual void Start()
    {
        // The worm comes in digging when the board is shown.
        if (nightWatcherObject != null)
        {
            nightWatcherObject.SetActive(false);
        }
    }

    protected virtual void OnDestroy()
    {
        AbstractBaseBehaviour.OnActionStarted -= HandleOnActionStarted;
        AbstractBaseBehaviour.OnActionFinished -= HandleOnActionFinished;
    }

    void HandleOnActionStarted(AbstractBaseBehaviour obj)
    {
        if (obj != behaviour)
            return;

        if (behaviour.actionController != null)
            behaviour.actionController.Disable();
        if (behaviour.uiCounterPanel != null)
            behaviour.uiCounterPanel.BlockUIPanel();

        if (nightWatcherObject != null)
            nightWatcherObject.SetActive(false);
    }

    void HandleOnActionFinished(AbstractBaseBehaviour obj)
    {
        if (obj != behaviour)
            return;

        OnNightWatcherOut();

        if (behaviour.actionController != null)
            behaviour.actionController.Enable();
        if (behaviour.uiCounterPanel != null)
            behaviour.uiCounterPanel.UnBlockUIPanel();
    }

    /// <summary>
    /// The worm is out at the end of its tunnel.
    /// </summary>
    protected virtual void OnNightWatcherOut()
    {
    }
}
