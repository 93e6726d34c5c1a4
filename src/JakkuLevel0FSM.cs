/*
 * Plays an opening scene for a level as a three-state machine: Poe and BB-8 arrive, then worms
 * scare BB-8, then a worm attacks. Awake subscribes to the four actor loaders. Each load callback
 * stores the loaded actor's controller, and once every loader reports Loaded, it builds the FSM
 * and enters the first state. End-board signals advance the states in order. Tile-destroyed
 * signals fire worm and BB-8 animation triggers, but only while the matching state is current.
 * Animation events keep worm and droid busy counters, which gate new actions together with a
 * ten-second cooldown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory;
using ElmeNex.Core.Utils;
using ElmeNex.StatesMachine;
using ObnoNex.Utils;
using ObnoNex.Game.WorldRepresentation.Layout;


public class JakkuLevel0FSM : MonoBehaviour
{
    [SerializeField]
    protected ActorLoader worm1Loader;
    [SerializeField]
    protected ActorLoader worm2Loader;
    [SerializeField]
    protected ActorLoader bb8ActorLoader;
    [SerializeField]
    protected ActorLoader poeActorLoader;

    [SerializeField]
    protected AbstractIdleActorController worm1Controller;
    [SerializeField]
    protected AbstractIdleActorController worm2Controller;
    [SerializeField]
    protected AbstractIdleActorController bb8ActorController;
    [SerializeField]
    protected AbstractIdleActorController poeActorController;

    [SerializeField]
    protected Animator dawnAnimator;
    [SerializeField]
    protected TerrainMoverController terrainMover;
    [SerializeField]
    protected SpeedChangerRunnerLevelsController speedChanger;

    /// <summary>
    /// Level time of the last worm action. Because it starts at zero, no worm action can fire in
    /// the first ten seconds after level load.
    /// </summary>
    private float lastTimeWorm;
    /// <summary>
    /// Counts of running worm and droid animations, raised and lowered by animation events; any
    /// nonzero value blocks new stage 2 and stage 3 actions.
    /// </summary>
    private int wormOccupied;
    private int droidOccupied;

    // FSM
    [Space(5)]
    [Header("FSM")]
    public FSM fsm;
    /// <summary>
    /// InitFSM registers these three state instances with the FSM, and the Handle methods compare
    /// the current state against them by reference to decide what to do.
    /// </summary>
    public PoeBB8State poeBB8State;
    public BB8WormScaresState bb8WormScaresState;
    public BB8WormAttacksState bb8WormAttacksState;

    /// <summary>
    /// Trigger names for the dawn animator; the first is fired on entering the scares state and the
    /// second on entering the attacks state.
    /// </summary>
    [SerializeField]
    protected string dawnTransition1 = "Dawn1";
    [SerializeField]
    protected string dawnTransition2 = "Dawn2";
    /// <summary>
    /// Trigger names sent to the worm and BB-8 animators; the same scare or attack name goes to a
    /// worm and to BB-8 so both react together.
    /// </summary>
    [SerializeField]
    protected string actorUpTrigger = "Up";
    [SerializeField]
    protected string actorScareLeftTrigger = "ScareLeft";
    [SerializeField]
    protected string actorScareRightTrigger = "ScareRight";
    [SerializeField]
    protected string actorAttackTrigger = "Attack";
    [SerializeField]
    protected string actorWinTrigger = "Win";

    /// <summary>
    /// Alternation flag for ShowAction; starting at true makes the first action show worm 2.
    /// </summary>
    private bool actionFlag = true;

    /// <summary>
    /// Reached only from a load handler once all four loaders report Loaded, so the state Enter
    /// methods find every controller assigned. It registers the three states and immediately enters
    /// PoeBB8State.
    /// </summary>
    private void InitFSM()
    {
        fsm = FSM.CreateFSM(this);
        fsm.fsmName = "Jakku Level0 FSM";
        fsm.AddFSMState(poeBB8State, bb8WormScaresState, bb8WormAttacksState);

        ChangeStateToPoeBB8();
    }

    /// <summary>
    /// Only subscribes here; the FSM is built later because the actor controllers are filled in by
    /// the loader callbacks.
    /// </summary>
    private void Awake()
    {
        SubscribeToActorsLoaders();
    }

    private void OnDestroy()
    {
        UnsubscribeToActorsLoaders();
    }

    // Poe & BB-8 arrive talking state
    [System.Serializable]
    public class PoeBB8State : FSM.FSMState
    {
        private JakkuLevel0FSM myOwner;

        #region Init and pause

        public override void Init()
        {
            base.Init();

            // Caches the owning component so Enter and Exit can call its protected helpers; the
            // `as` cast yields null if the FSM owner is another type.
            myOwner = owner as JakkuLevel0FSM;
        }
        #endregion

        #region Enter, Update, Exit

        /// <summary>
        /// Entering the first stage plays both actors' Enter animation and deactivates both worms.
        /// The worms stay hidden until ShowAction or AttackWorm2 enables them again.
        /// </summary>
        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            // Perform enter animation for both characters
            myOwner.DoEnterStage1();

            myOwner.EnableWorms(false);
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            //  Do exit animation for both characters
            myOwner.DoExitStage1();
        }
        #endregion
    }

    /// <summary>
    /// Each actor is triggered only if its controller is assigned, so a missing actor just skips
    /// its animation.
    /// </summary>
    protected void DoEnterStage1()
    {
        if (bb8ActorController)
        {
            bb8ActorController.myAnimator.SetTrigger("Enter");
        }

        if (poeActorController)
        {
            poeActorController.myAnimator.SetTrigger("Enter");
        }
    }

    protected void DoExitStage1()
    {
        if (bb8ActorController)
        {
            bb8ActorController.myAnimator.SetTrigger("Exit");
        }

        if (poeActorController)
        {
            poeActorController.myAnimator.SetTrigger("Exit");
        }
    }

    // BB-8 starts helping you against Worm
    [System.Serializable]
    public class BB8WormScaresState : FSM.FSMState
    {
        private JakkuLevel0FSM myOwner;

        #region Init and pause

        public override void Init()
        {
            base.Init();

            myOwner = owner as JakkuLevel0FSM;
        }
        #endregion

        #region Enter, Update, Exit

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            // Moves the background dawn animation to its first step; BB8WormAttacksState fires the
            // second step on entry.
            myOwner.dawnAnimator.SetTrigger(myOwner.dawnTransition1);
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
        }
        #endregion
    }

    /// <summary>
    /// Starts three keyed moving groups on the terrain mover, then switches the speed changer to
    /// walking. An unknown key is only logged by the terrain mover and starts nothing.
    /// </summary>
    protected void LeavePoeBehind()
    {
        terrainMover.TriggerMovingGroup("Poe");
        terrainMover.TriggerMovingGroup("Village");
        terrainMover.TriggerMovingGroup("FrontRock");

        Walk();
    }

    protected void Walk()
    {
        speedChanger.ChangeMovementState("Walking");
    }

    protected void Stop()
    {
        speedChanger.ChangeMovementState("Still");
    }

    /// <summary>
    /// Enabling activates both worms when either one is inactive; disabling always deactivates
    /// both.
    /// </summary>
    protected void EnableWorms(bool enable)
    {
        if (enable)
        {
            if (worm1Controller.gameObject.activeSelf == false || worm2Controller.gameObject.activeSelf == false)
            {
                worm1Controller.gameObject.SetActive(enable);
                worm2Controller.gameObject.SetActive(enable);
            }
        }
        else
        {
            worm1Controller.gameObject.SetActive(enable);
            worm2Controller.gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// Stage 2 reacts only to tiles of type 3 or 4, at most once per ten seconds, and only when no
    /// worm or droid animation is running. For example, with lastTimeWorm at 12, a qualifying tile
    /// at 20 is ignored because 8 is not over 10. A qualifying tile at 23 shows a worm and sets
    /// lastTimeWorm to 23.
    /// </summary>
    protected void DoStage2Action(AbstractTile tile)
    {
        if (tile.tileType == 3 || tile.tileType == 4)
        {
            if ((Time.timeSinceLevelLoad - lastTimeWorm) > 10 && wormOccupied == 0 && droidOccupied == 0)
            {
                ShowAction();
                lastTimeWorm = Time.timeSinceLevelLoad;
            }
        }
    }

    /// <summary>
    /// Re-enables the worms, then alternates sides on each call: worm 2 with a left scare, then
    /// worm 1 with a right scare, and so on.
    /// </summary>
    protected void ShowAction()
    {
        EnableWorms(true);

        if (!actionFlag)
        {
            ShowWorm1();
        }
        else
        {
            ShowWorm2();
        }

        actionFlag = !actionFlag;
    }

    protected void ShowWorm1()
    {
        // Trigger worm animations
        worm1Controller.myAnimator.SetTrigger(actorUpTrigger);
        // Up raises the worm first; the scare trigger then plays on both the worm and BB-8.
        worm1Controller.myAnimator.SetTrigger(actorScareRightTrigger);

        // Trigger bb8 animation on its own class
        bb8ActorController.myAnimator.SetTrigger(actorScareRightTrigger);
    }

    protected void ShowWorm2()
    {
        // Trigger worm animations
        worm2Controller.myAnimator.SetTrigger(actorUpTrigger);
        worm2Controller.myAnimator.SetTrigger(actorScareLeftTrigger);

        // Trigger bb8 animation on its own class
        bb8ActorController.myAnimator.SetTrigger(actorScareLeftTrigger);
    }

    #region Third state
    [System.Serializable]
    public class BB8WormAttacksState : FSM.FSMState
    {
        private JakkuLevel0FSM myOwner;

        #region Init and pause

        public override void Init()
        {
            base.Init();

            myOwner = owner as JakkuLevel0FSM;
        }
        #endregion

        #region Enter, Update, Exit

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            myOwner.dawnAnimator.SetTrigger(myOwner.dawnTransition2);
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
        }
        #endregion
    }

    /// <summary>
    /// Stage 3 uses the same cooldown and busy checks as stage 2, but it reacts to tiles of type 1
    /// and always plays the attack with worm 2.
    /// </summary>
    protected void DoStage3Action(AbstractTile tile)
    {
        if (tile.tileType == 1)
        {
            if ((Time.timeSinceLevelLoad - lastTimeWorm) > 10 && wormOccupied == 0 && droidOccupied == 0)
            {
                AttackWorm2();
                lastTimeWorm = Time.timeSinceLevelLoad;
            }
        }
    }

    protected void AttackWorm2()
    {
        EnableWorms(true);

        // Trigger worm animations
        worm2Controller.myAnimator.SetTrigger(actorAttackTrigger);

        // Trigger bb8 animation on its own class
        bb8ActorController.myAnimator.SetTrigger(actorAttackTrigger);
    }
    #endregion

    // IS CALLED FROM ANIMATION EVENT
    public void OnWormAnimationStarted()
    {
        // These counters are balanced only when each started event is matched by an ended event.
        // While either counter is nonzero, DoStage2Action and DoStage3Action do nothing.
        wormOccupied++;
    }

    // IS CALLED FROM ANIMATION EVENT
    public void OnWormAnimationEnded()
    {
        wormOccupied--;
    }

    // IS CALLED FROM ANIMATION EVENT
    public void OnDroidAnimationStarted()
    {
        droidOccupied++;
    }

    // IS CALLED FROM ANIMATION EVENT
    public void OnDroidAnimationEnded()
    {
        droidOccupied--;
    }

    #region Events

    /// <summary>
    /// BB-8 celebrates a win only during the attack stage; a win in an earlier stage leaves it
    /// untouched.
    /// </summary>
    public void HandleOnWin()
    {
        if (fsm.GetCurrentState() == bb8WormAttacksState)
        {
            bb8ActorController.myAnimator.SetTrigger(actorWinTrigger);
        }
    }

    /// <summary>
    /// Handles the end board signal
    /// </summary>
    public void HandleOnEndBoard()
    {
        // Each end-board signal moves one stage forward: from arrival to scares, and from scares
        // to attacks. In the attack stage the signal does nothing.
        if (fsm.GetCurrentState() == poeBB8State)
        {
            ChangeStateToBB8WormScares();
        }
        else if (fsm.GetCurrentState() == bb8WormScaresState)
        {
            ChangeStateToBB8WormAttacks();
        }
    }

    /// <summary>
    /// Directional tiles feed stage 2 and bomb tiles feed stage 3; both are ignored in any other
    /// state.
    /// </summary>
    public void HandleOnDirectionalDestroyed(AbstractTile tile)
    {
        if (fsm.GetCurrentState() == bb8WormScaresState)
        {
            DoStage2Action(tile);
        }
    }

    public void HandleOnBombDestroyed(AbstractTile tile)
    {
        if (fsm.GetCurrentState() == bb8WormAttacksState)
        {
            DoStage3Action(tile);
        }

    }
    #endregion


    #region Actors Loaders

    /// <summary>
    /// Each loader is subscribed only if it is assigned. UnsubscribeToActorsLoaders mirrors this on
    /// destroy, so no loader keeps a handler pointing at a destroyed component.
    /// </summary>
    protected void SubscribeToActorsLoaders()
    {
        if (worm1Loader)
        {
            worm1Loader.OnLoadedActor += this.HandleOnWorm1Loaded;
        }

        if (worm2Loader)
        {
            worm2Loader.OnLoadedActor += this.HandleOnWorm2Loaded;
        }

        if (bb8ActorLoader)
        {
            bb8ActorLoader.OnLoadedActor += this.HandleOnBB8ActorLoaded;
        }

        if (poeActorLoader)
        {
            poeActorLoader.OnLoadedActor += this.HandleOnPoeActorLoaded;
        }
    }

    protected void UnsubscribeToActorsLoaders()
    {
        if (worm1Loader)
        {
            worm1Loader.OnLoadedActor -= this.HandleOnWorm1Loaded;
        }

        if (worm2Loader)
        {
            worm2Loader.OnLoadedActor -= this.HandleOnWorm2Loaded;
        }

        if (bb8ActorLoader)
        {
            bb8ActorLoader.OnLoadedActor -= this.HandleOnBB8ActorLoaded;
        }

        if (poeActorLoader)
        {
            poeActorLoader.OnLoadedActor -= this.HandleOnPoeActorLoaded;
        }
    }

    /// <summary>
    /// Every load handler stores its actor's controller and then checks all four loaders, so
    /// whichever loader finishes last is the one that triggers InitFSM.
    /// </summary>
    protected void HandleOnWorm1Loaded(GameObject _instance)
    {
        worm1Controller = _instance.GetComponent<AbstractIdleActorController>();
        if (CheckAllActorsLoaded())
        {
            InitFSM();
        }
    }

    protected void HandleOnWorm2Loaded(GameObject _instance)
    {
        worm2Controller = _instance.GetComponent<AbstractIdleActorController>();
        if (CheckAllActorsLoaded())
        {
            InitFSM();
        }
    }

    protected void HandleOnBB8ActorLoaded(GameObject _instance)
    {
        bb8ActorController = _instance.GetComponent<AbstractIdleActorController>();
        if (CheckAllActorsLoaded())
        {
            InitFSM();
        }
    }

    protected void HandleOnPoeActorLoaded(GameObject _instance)
    {
        poeActorController = _instance.GetComponent<AbstractIdleActorController>();
        if (CheckAllActorsLoaded())
        {
            InitFSM();
        }
    }
    #endregion
    protected bool CheckAllActorsLoaded()
    {
        return this.worm1Loader.Loaded && this.worm2Loader.Loaded && this.bb8ActorLoader.Loaded && this.poeActorLoader.Loaded;
    }


    #region FSM Public Methods

    public void ChangeStateToPoeBB8(Hashtable hashtable = null)
    {
        fsm.ChangeState(poeBB8State, hashtable);
    }

    public void ChangeStateToBB8WormScares(Hashtable hashtable = null)
    {
        fsm.ChangeState(bb8WormScaresState, hashtable);
    }

    public void ChangeStateToBB8WormAttacks(Hashtable hashtable = null)
    {
        fsm.ChangeState(bb8WormAttacksState, hashtable);
    }
    #endregion
}
