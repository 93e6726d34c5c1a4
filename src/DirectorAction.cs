/*
 * Animator state behaviour that runs one configured action when its state enters, when it exits,
 * when it reaches a normalized time, or when the behaviour is destroyed. The state callbacks
 * decide when the action runs, and DoAction picks what it does from the action type. Small helpers
 * then find a receiver by object name and set an animator parameter, send a message, play a state
 * or raise an audio event. Enter actions go through a timer chain that can repeat, and each exit
 * bumps a run counter so older chains stop repeating.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;

public class DirectorAction : StateMachineBehaviour
{
    public enum OnEvent
    {
        OnEnterState,
        OnExitState,
        OnNormalizedTime,
        OnDestroy
    }

    public enum DirectorActionType
    {
		None,
        SendAnimatorParameter,
        SendMessage,
        SendPlayMakerEvent,
        AutoMessage,
        ResetTrigger,
        PlayAnim,
        SendAnimatorFloat,
        SendAudioEvent,
        Send3DAudioEvent,
		SendMessageWithSender,
        SendMessageToParent
    }

    public OnEvent onEvent = OnEvent.OnEnterState;
    public DirectorActionType action;
    public string receiverName;
    public string actionName;
    public MasterSoundManager.EventOption actionOption = MasterSoundManager.EventOption.NONE;
    public float floatValue;
    /// <summary>
    /// Compared against stateInfo.normalizedTime, whose integer part counts completed loops; when
    /// loopable it grows by one per loop and is wound back on the next enter.
    /// </summary>
    [Header("Normalized State time")][Range(0,1)] public float delay = 0;
    public bool loopable = false;

    /// <summary>
    /// 0 and 1 both give one run, because the count only drops while above zero; 3 gives three
    /// runs, each delayOnEnter apart.
    /// </summary>
    [Header("Enter State time")] public int loopsOnEnter = 1; // -1 infinit
    public float delayOnEnter = 0;

    /// <summary>
    /// Set once the normalized-time action has fired in the current loop, and cleared on exit or,
    /// when loopable, when a new loop begins.
    /// </summary>
    protected bool delayedEventCalled = false;
    float initialDelay = 0;
    /// <summary>
    /// Cleared on exit so no new timer chain starts until the next enter.
    /// </summary>
    bool canDoAction = true;
    /// <summary>
    /// Generation counter bumped on every exit; a timer chain compares it with the value it
    /// captured to know whether the state has exited since.
    /// </summary>
    int actionRun = 0;

    void OnDestroy()
    {
        // Runs with no animator, so AutoMessage and ResetTrigger fall through to the error log and
        // the debug log is skipped.
        if (onEvent == OnEvent.OnDestroy)
            DoAction();
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        canDoAction = true;
        if (onEvent == OnEvent.OnEnterState)
        {
            DoDelayedAction(animator, delayOnEnter, loopsOnEnter);
        }
        else if (onEvent == OnEvent.OnNormalizedTime) //Normalized Time resolution: 0-1. Normalize  
            while (delay > 1)
            {
                // Winds back a threshold pushed up by earlier loops, so 2.5 becomes 1.5, then 0.5,
                // and the new entry fires in its first loop; 1.0 stays 1.0.
                delay--;
            }
    }

    private void DoDelayedAction(Animator animator, float delay, int loops, bool isRepeat = false)
    {
        // Captured when the chain is scheduled and checked inside the callback.
        int run = actionRun;
        if (canDoAction)
            RenneZoUtils.Instance.DoAfterSeconds(delayOnEnter, () =>
            {
                // The first run fires even after an early exit, as the battle layouts' attack
                // states rely on; the repeats stop at exit, so a re-entry runs the only chain.
                if (isRepeat && run != actionRun) return;
                DoAction(animator);
                // -1 is never decremented, so it repeats until exit; 0 skips both the decrement
                // and the repeat.
                if (loops > 0) loops--;

                // Each repeat waits delayOnEnter again and is scheduled only if no exit happened
                // since this chain began.
                if ((loops > 0 || loops == -1) && run == actionRun) DoDelayedAction(animator, delay, loops, true);
            });
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Exit actions run at once, with no delay, and before the flags are reset.
        if (onEvent == OnEvent.OnExitState)
            DoAction(animator);
        delayedEventCalled = false;
        canDoAction = false;
        actionRun++;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (onEvent == OnEvent.OnNormalizedTime)
        {
            if (this.loopable)
            {
                // The threshold advances only after firing in this loop and once time passes 1, so
                // a delay of 0.5 fires at 0.5, 1.5, 2.5 and so on.
                if (delayedEventCalled && stateInfo.normalizedTime > 1)
                {
                    delayedEventCalled = false;
                    delay++;
                }
            }

            // Without loopable the action fires at most once per entry, since the flag clears only
            // on exit.
            if (!delayedEventCalled && stateInfo.normalizedTime >= delay)
            {
                delayedEventCalled = true;
                DoAction(animator);
            }
        }
    }

    private void DoAction(Animator animator = null)
    {
        // The log needs the animator's name, so calls without an animator skip it.
        if (animator != null && DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("DirectorAction")) 
        {
            Debug.Log("DO ACTION " + actionName + " from " + animator.name + " to:" + receiverName); 
        }

        // None, SendPlayMakerEvent and types whose animator check fails all reach the final error
        // log.
        if (action == DirectorActionType.SendAnimatorParameter)
            SendTrigger(actionName, receiverName);
        else if (action == DirectorActionType.SendMessage)
            SendMessageTo(actionName, receiverName);
        else if (action == DirectorActionType.AutoMessage && animator != null)
            AutoMessage(actionName, animator);
        else if (action == DirectorActionType.ResetTrigger && animator != null)
            animator.ResetTrigger(actionName);
        else if (action == DirectorActionType.PlayAnim)
            PlayAnim(actionName, receiverName);
        else if (action == DirectorActionType.SendAnimatorFloat)
            SendFloat(actionName, receiverName, floatValue);
        else if (action == DirectorActionType.SendAudioEvent)
            SendAudioEvent(actionName,actionOption);
        else if (action == DirectorActionType.Send3DAudioEvent)
        {
            // A receiver name selects a named object; an empty one uses the animator's own object.
            if(!string.IsNullOrEmpty(receiverName))
                Send3DAudioEvent(actionName,receiverName,actionOption);
            else
                Send3DAudioEvent(actionName, animator, actionOption);
        }
        else if( action == DirectorActionType.SendMessageWithSender)
            SendMessageWithSenderTo(actionName, receiverName,animator);
        else if (action == DirectorActionType.SendMessageToParent)
            SendMessageToParent(actionName, animator);
        else 
            Debug.LogError("No action defined for this animator");
    }


    void SendTrigger(string _trigger, string _receiverName)
    {
        // GameObject.Find returns an active object with this name or null, and null makes the
        // whole call do nothing.
        GameObject receiver = GameObject.Find(_receiverName);
        if (receiver != null)
            if (!string.IsNullOrEmpty(_trigger))
            {
                // GetComponentInChildren also checks the receiver itself, so the animator may sit
                // on it or on a child.
                Animator animator = receiver.GetComponentInChildren<Animator>();
                if (animator != null)
                    animator.SetTrigger(_trigger);
            }
    }

    void SendFloat(string _trigger, string _receiverName, float _value)
    {
        GameObject receiver = GameObject.Find(_receiverName);
        if (receiver != null)
            if (!string.IsNullOrEmpty(_trigger))
            {
                Animator animator = receiver.GetComponentInChildren<Animator>();
                if (animator != null)
                    animator.SetFloat(_trigger, _value);
            }
    }

    /// <summary>
    /// Shared by the message actions; a missing receiver or an empty message name is skipped
    /// silently.
    /// </summary>
    static void SendMessage(string _msg, GameObject receiver)
    {
        if (receiver != null)
            if (!string.IsNullOrEmpty(_msg))
            {
                receiver.SendMessage(_msg);
            }
    }

	static void SendMessageWithSender(string _msg, GameObject receiver,object _sender)
	{
		if (receiver != null)
			if (!string.IsNullOrEmpty(_msg))
			{
				// The triggering animator is passed as the message argument.
				receiver.SendMessage(_msg, _sender);
			}
	}

    void SendMessageTo(string _msg, string _receiverName)
    {
        GameObject receiver = GameObject.Find(_receiverName);
        SendMessage(_msg, receiver);
    }
	void SendMessageWithSenderTo(string _msg, string _receiverName, Animator _sender)
	{
		GameObject receiver = GameObject.Find(_receiverName);
		SendMessageWithSender (_msg, receiver, _sender);
	}

    void SendMessageToParent(string _msg, Animator _sender)
    {
        // SendMessageUpwards reaches the animator's object and then each of its parents.
        _sender.SendMessageUpwards(_msg);
    }

    void AutoMessage(string _msg, Animator _animator)
    {
        SendMessage(_msg, _animator.gameObject);
    }

    void PlayAnim(string _anim, string _receiverName)
    {
        GameObject receiver = GameObject.Find(_receiverName);
        if (receiver != null)
            if (!string.IsNullOrEmpty(_anim))
            {
                // Unlike the parameter actions, only the receiver's own Animator is used, not one
                // on a child.
                Animator animator = receiver.GetComponent<Animator>();
                if (animator != null)
                    animator.Play(_anim);
            }
    }


    void SendAudioEvent(string _eventName,MasterSoundManager.EventOption option)
    {
        if (!string.IsNullOrEmpty(_eventName))
        {
			AudioEventsBroadcaster.SendAudioEvent(_eventName,option);
        }
    }

    void Send3DAudioEvent(string _eventName, string _receiverName, MasterSoundManager.EventOption option)
    {
        GameObject receiver = GameObject.Find(_receiverName);
        if (receiver != null)
            if (!string.IsNullOrEmpty(_eventName))
            {
                // An AudioSource on the receiver takes precedence; without one the event goes to
                // the object with the chosen option.
                AudioSource audioSource = receiver.GetComponent<AudioSource>();
                if (audioSource != null)
                    AudioEventsBroadcaster.Send3DAudioEvent(_eventName, audioSource);
                else
                    AudioEventsBroadcaster.Send3DAudioEvent(_eventName, receiver.gameObject, option);
            }
    }

    void Send3DAudioEvent(string _eventName, Animator animator, MasterSoundManager.EventOption option)
    {
        if (animator == null)
        {
            Debug.LogError("DO ACTION FAILED " + actionName + "  to:" + receiverName);
            return;
        }
        AudioEventsBroadcaster.Send3DAudioEvent(_eventName, animator.gameObject, option);
    }
}
