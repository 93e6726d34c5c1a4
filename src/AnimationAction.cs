/*
 * Plays an animation by sending a method name to the character's animator, optionally after a
 * delay. The action finishes when told to, after a set time, or once the current animator state
 * reaches a normalized time. InitData copies the inspector-edited editorData into the runtime
 * data. Deserializing replaces editorData, so loaded settings take effect at the next InitData.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationAction : AbstractAction
{
    [System.Serializable]
    public class AnimationActionData : AbstractActionData
    {

        /// <summary>
        /// ManualFinish never completes from OnUpdate; FinishAnimation or RaiseOnFinishAction must
        /// be called from elsewhere.
        /// </summary>
        public enum AnimationType
        {
            ManualFinish,
            AutoFinishByTime,
            AutoFinishByNormalizedTime
        }
        public AnimationType animType = AnimationType.ManualFinish;
        public string methodToCall = string.Empty;
        public float delayToStart = 0;
        /// <summary>
        /// Threshold compared with the normalized time of the layer-0 state, where 1 is one full
        /// play of the clip.
        /// </summary>
        public float normalizedTime = 1f;
        public float timeToNextAction = 1;

        int indexAnim = 0;
        public AnimationActionData()
        {

        }

        public AnimationActionData(AnimationActionData other) : base(other)
        {
            animType = other.animType;
            methodToCall = other.methodToCall;
            delayToStart = other.delayToStart;
            normalizedTime = other.normalizedTime;
            timeToNextAction = other.timeToNextAction;
            destroyAfterExecute = other.destroyAfterExecute;
        }

        /// <summary>
        /// Raises needAnimator after the base method has reset both flags.
        /// </summary>
        public override void InitFlags()
        {
            base.InitFlags();
            needAnimator = true;
        }
        public override Dictionary<string, object> Serialize()
        {
            var dict = base.Serialize();
            dict.Add("animType", (int)animType);
            dict.Add("methodToCall", methodToCall);
            dict.Add("delayToStart", delayToStart);
            dict.Add("normalizedTime", normalizedTime);
            dict.Add("timeToNextAction", timeToNextAction);
            return dict;
        }
        public override void Deserialize(object jsonData)
        {
            base.Deserialize(jsonData);
            var data = (Dictionary<string, object>)jsonData;
            animType = (AnimationType)ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "animType", 0);
            methodToCall = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "methodToCall", string.Empty);
            delayToStart = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "delayToStart", 0f);
            // This key is read with default 0, not the field's initial 1.
            normalizedTime = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "normalizedTime", 0f);
            timeToNextAction = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "timeToNextAction", 0f);
        }
    }

    public AnimationActionData editorData = new AnimationActionData();

    public AnimationActionData Data
    {
        get
        {
            return (AnimationActionData)data;
        }
    }

    float timer = 0;
    bool initiated = false;

    protected bool AnimationInitiated
    {
        get
        {
            return initiated;
        }
    }

    public override void InitComponent()
    {
        base.InitComponent();
    }

    public override void InitData()
    {
        data = new AnimationActionData(editorData);
    }

    public override void OnEnter()
    {
        base.OnEnter();

        // The timer and initiated are reset on each entry, so a re-entered action starts its
        // countdown again.
        timer = 0f;
        initiated = false;
        System.Action startAnimation = () =>
        {
            // The delayed call can run after the component has been destroyed; Unity's null check
            // then skips it.
            if (this != null)
            {
                initiated = true;
                // SendMessage calls the method with this name on the animator's game object.
                Character.Animator.SendMessage(Data.methodToCall);
            }
        };

        if (Data.delayToStart > 0f)
        {
            ObnoNex.Utils.RenneZoUtils.Instance.DoAfterSeconds(Data.delayToStart, startAnimation);
        }
        else
        {
            startAnimation();
        }
    }

    public override string GetName()
    {
        return base.GetName() + " (" + Data.methodToCall + ")";
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        // Nothing is checked until the animation has started, so delayToStart does not count
        // toward timeToNextAction.
        if (initiated)
        {
            if (Data.animType == AnimationActionData.AnimationType.AutoFinishByTime)
            {
                // Example: timeToNextAction 1 at 60 frames per second finishes after about 60
                // updates.
                timer += Time.deltaTime;
                if (timer >= Data.timeToNextAction)
                {
                    // Later calls after finishing do nothing, because RaiseOnFinishAction ignores
                    // calls when the action is not executing.
                    FinishAnimation();
                }
            }
            else if (Data.animType == AnimationActionData.AnimationType.AutoFinishByNormalizedTime)
            {
                if (Character.Animator.MyAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= Data.normalizedTime)
                {
                    FinishAnimation();
                }
            }
        }
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    public override void DestroyComponent()
    {
        base.DestroyComponent();
    }

    protected virtual void FinishAnimation()
    {
        RaiseOnFinishAction();
    }

    public override Dictionary<string, object> Serialize()
    {
        // Wraps the data under the runtime type name, giving a single entry keyed AnimationAction
        // that holds the data dictionary.
        return new Dictionary<string, object>
        {
            { this.GetType().Name, Data.Serialize() }
        };
    }

    /// <summary>
    /// Expects the inner data dictionary, not the wrapper that Serialize returns.
    /// </summary>
    public override void Deserialize(object jsonData)
    {
        editorData = new AnimationActionData();
        editorData.Deserialize(jsonData);
    }
}
