/*
 * Moves a runner actor between left/right and front/back corner transforms and tilts its head,
 * driven by a four-state FSM (Out, Idle, HardTime, Win) that reacts to match-3 game events. Each
 * FSM state picks a serialized RunningState pose, and ChangeCurrentAnimState copies it into
 * clonedAnimState, the blend target. Update eases the live positionValue, depthValue and tilt
 * toward that target, then writes them to the transform and animator. Zig-zag, ProgressiveHardTime
 * and the depth-driven tilt all edit only the clone, so the serialized poses stay unchanged. Happy
 * and worried animator triggers with random audio play on score milestones, special tile
 * destruction and low moves.
 */
using ElmeNex.StatesMachine;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.Match3Engine.LevelControllers;
using ObnoNex.Game.WorldRepresentation.Layout;
using ObnoNex.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory {
    /// <summary>
    /// Controls the movements of the ActorRunner.
    /// Es una animación "sucia" completamente controlada por código.
    /// Se mueve con pseudo-physics siguiendo un objetivo generado por una FSM.
    /// El tipo se está moviendo a saltitos, metemos zig-zag.
    /// 
    /// Ademas se le quieren añadir diferentes indicaciones al player como en que momento se acercan al final de su ciclo, etc.
    /// </summary>
    public class ActorRunnerController : AbstractIdleActorController {
        #region Serializables Classes

        /// <summary>
        /// RunningSate contiene los parámetros que posicionan y orientan al personaje en cada momento.
        /// </summary>
        [System.Serializable]
        public class RunningState {
            [Range(0,1)]
            public float position;
            [Range(0, 1)]
            public float depth;
            /// <summary>
            /// x is sent to the xTilt animator float; y is sent to zTilt and is rewritten every
            /// frame from the depth change.
            /// </summary>
            public Vector2 tilt;
        }

        /// <summary>
        /// FSM State: OutScreen.
        /// </summary>
        [System.Serializable]
        public class OutState : FSM.FSMState {
            private ActorRunnerController myOwner;
            public override void Init() {
                base.Init();
                myOwner = owner as ActorRunnerController;
            }
            /// <summary>
            /// Snaps the live values to the Out pose instead of blending to it, so the actor starts
            /// at rest there; Awake then makes the same pose the blend target.
            /// </summary>
            public override void Enter(Hashtable _parameters) {
                base.Enter(_parameters);
                myOwner.ApplyAnimationState(myOwner.animOutState); // Forzamos este estado, asi la fsm y el estado se sincronizan.
            }
        }

        /// <summary>
        /// FSM State: Idle.
        /// </summary>
        [System.Serializable]
        public class IdleState : FSM.FSMState {
            private ActorRunnerController myOwner;
            public override void Init() {
                base.Init();
                myOwner = owner as ActorRunnerController;
            }
            /// <summary>
            /// Zig-zag only runs while Idle; Exit stops both the coroutine and the idle loop sound,
            /// and OnDestroy stops the sound if the object goes away while Idle.
            /// </summary>
            public override void Enter(Hashtable _parameters) {
                base.Enter(_parameters);
                myOwner.ChangeCurrentAnimState(myOwner.animIdleState);
                if (myOwner.doZigZag) {
                    myOwner.StartZigZag();
                }
                AudioEventsBroadcaster.SendAudioEvent(myOwner.idleloopAudioEvent, MasterSoundManager.EventOption.PLAY);
            }

            public override void OnDestroy(){
                AudioEventsBroadcaster.SendAudioEvent(myOwner.idleloopAudioEvent, MasterSoundManager.EventOption.STOP);
                base.OnDestroy();
            }
            public override void Exit(FSM.FSMState _nextState) {
                myOwner.StopZigZag();
                AudioEventsBroadcaster.SendAudioEvent(myOwner.idleloopAudioEvent, MasterSoundManager.EventOption.STOP);
                base.Exit(_nextState);
            }
        }

        /// <summary>
        /// FSM State: HardTime.
        /// </summary>
        [System.Serializable]
        public class HardTimeState : FSM.FSMState {
            private ActorRunnerController myOwner;

            public override void Init() {
                base.Init();
                myOwner = owner as ActorRunnerController;
            }
            /// <summary>
            /// Worried look-at-camera reactions repeat only while in HardTime; Exit cancels the
            /// repetition.
            /// </summary>
            public override void Enter(Hashtable _parameters) {
                base.Enter(_parameters);
                myOwner.ChangeCurrentAnimState(myOwner.animHardTimeState);
                myOwner.InvokeRepeatingLookAtCamera();
                AudioEventsBroadcaster.SendAudioEvent(myOwner.idleloopAudioEvent, MasterSoundManager.EventOption.PLAY);

            }
            public override void OnDestroy() {
                AudioEventsBroadcaster.SendAudioEvent(myOwner.idleloopAudioEvent, MasterSoundManager.EventOption.STOP);
                base.OnDestroy();
            }
            public override void Exit(FSM.FSMState _nextState) {
                myOwner.CancelInvokeRepeatingLookAtCamera();
                AudioEventsBroadcaster.SendAudioEvent(myOwner.idleloopAudioEvent, MasterSoundManager.EventOption.STOP);
                base.Exit(_nextState);
            }
        }

        /// <summary>
        /// FSM State: Win.
        /// </summary>
        [System.Serializable]
        public class WinState : FSM.FSMState {
            private ActorRunnerController myOwner;
            public override void Init() {
                base.Init();
                myOwner = owner as ActorRunnerController;
            }
            public override void Enter(Hashtable _parameters) {
                base.Enter(_parameters);
                myOwner.ChangeCurrentAnimState(myOwner.animWinState);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Reference to the TerrainMoverController that is managing the ActorRunner.
        /// </summary>
        private TerrainMoverController RunningController {
            // Looked up in the parents on first use and cached; DoZigZag relies on it to trigger
            // the moving group.
            get {
                if (runningController == null) {
                    runningController = GetComponentInParent<TerrainMoverController>();
                }
                return runningController;
            }
        } 
        #endregion

        /// <summary>
        /// Auto perform random bounces.
        /// </summary>
        public bool autoBounces = true;

        #region Serializables Fields

        [Header("")]
        [Space(5f)]
        public Transform myTransform;
        [Tooltip("Extremo izquierdo de movimiento")]
        public Transform leftCorner;
        [Tooltip("Extremo derecho de movimiento")]
        public Transform rightCorner;
        [Tooltip("Extremo frontal de movimiento")]
        public Transform frontCorner;
        [Tooltip("Extremo trasero de movimiento")]
        public Transform backCorner;
        /// <summary>
        /// positionValue, depthValue and tilt are the live values: Update blends them and
        /// ApplyParams turns them into world position, scale and animator floats.
        /// </summary>
        [Tooltip("Posición actual en el eje X")]
        [Range(0, 1)]
        public float positionValue;
        [Tooltip("Posición actual en el eje Z")]
        [Range(0, 1)]
        public float depthValue;
        [Tooltip("Inclinación actual de la cabeza")]
        public Vector2 tilt;

        /// <summary>
        /// x and y are the bounds of a random delay between automatic bounces.
        /// </summary>
        [Tooltip("Tiempo entre saltos")]
        public Vector2 bounceFrequency;

        [Header("Estados de animación. Son los estados visuales (no FSM) del actor. Definen posicion, rotación de cabeza...")]

        [Tooltip("Estado de animación Out. Es el inicial.")]
        public RunningState animOutState;
        [Tooltip("Estado de animación Idle")]
        public RunningState animIdleState;
        [Tooltip("Estado de animación Pasandolo mal")]
        public RunningState animHardTimeState;
        [Tooltip("Estado de animación Ganar")]
        public RunningState animWinState;

        [Header("Config de zig zag. Se usa un valor random entre los dos valores del Vector2")]

        /// <summary>
        /// Do zig zag behaviour.
        /// </summary>
        public bool doZigZag = true;
        /// <summary>
        /// Each zig-zag Vector2 is a random range from x to y: wait time, move time and target
        /// depth.
        /// </summary>
        [Tooltip("Tiempo entre movimientos zig zag")]
        public Vector2 zigZagWaitTime;
        [Tooltip("Tiempo que dura el zig zag")]
        public Vector2 zigZagTime;
        [Tooltip("Profundidad del zig zag")]
        public Vector2 zigZagDepth;

        [Header("Cuando el actor cambia su depth, se inclina para acompañar el movimiento. Este multiplicador acentúa el efecto.")]
        public float tiltByDepthChangeMultiplier = 1.5f;

        [Space(5f)]
        [Header("FSM. Estos son los verdaderos estados internos del actor. Hacemos lerp entre los estados de animación al llegar a cada uno de estos estados.")]
        public FSM fsm;
        public OutState outState;
        public IdleState idleState;
        public HardTimeState hardTimeState;
        public WinState winState;

        [Header("Eventos animacion")]
        public string bounceAnimEvent = "Bounce";
        public string bounceAltAnimEvent = "Bounce Variation";
        public string happyVariations = "Match Variation";
        public string worriedAnimEvent;
        public string happyAnimEvent;
        public string xTiltAnimParam = "xTilt";
        public string zTiltAnimParam = "zTilt";

        [Header("Eventos audio")]
        public string goToIdleAudioEvent;
        public string idleloopAudioEvent;
        public string idleloopStopAudioEvent;
        public string bounceAudioEvent;
        public string[] worriedAudioEvents;
        public string[] happyAudioEvents;
        public string[] goToWinAudioEvents;
        public string acelerateAudioEvent;
        public string decelerateAudioEvent;
        #endregion

        #region Private Properties
        /// <summary>
        /// Blend target. It is a copy of the chosen pose so that zig-zag, ProgressiveHardTime and
        /// TiltFromDepthVariation can change it freely.
        /// </summary>
        private RunningState clonedAnimState;
        /// <summary>
        /// The pose as configured; DoZigZag compares against its depth to know whether the actor is
        /// back at rest.
        /// </summary>
        private RunningState currentAnimState;
        private float newX;
        private float newZ;
        private TerrainMoverController runningController;
        /// <summary>
        /// Quarter steps of the target score; each is set to float.MaxValue once reached so it
        /// fires only once.
        /// </summary>
        private float[] scoreMilestones ;
        private float targetScore;
        private int bounceCounter = 0;
        #endregion

        /// <summary>
        /// The states must be registered before ChangeStateToOut, and clonedAnimState must exist
        /// before the first Update reads it.
        /// </summary>
        protected override void Awake() {
            base.Awake();
            InitFSM();
            ChangeStateToOut();
            ChangeCurrentAnimState(animOutState);
        }
        /// <summary>
        /// Starts the self-rescheduling bounce chain and subscribes to win and stable-board events;
        /// the win-condition check runs as a coroutine so it can wait a frame for the board.
        /// </summary>
        protected override void InitComponent() {
            base.InitComponent();
            if (autoBounces) {
                RenneZoUtils.Instance.Invoke(this, DoBounce, UnityEngine.Random.Range(bounceFrequency.x, bounceFrequency.y));
            }
            Match3Logic.OnWinGame += HandleOnWinGame;
            Match3Logic.OnStableBoard += HandleOnStableBoard;

            StartCoroutine(CheckWinCondition());
        }
        /// <summary>
        /// Score-based win conditions (alone, or first in a multiple condition) hook score updates
        /// and store the target; any other condition hooks tiles reaching the first goal frame
        /// instead. Only the first entry of a multiple win condition is inspected.
        /// </summary>
        IEnumerator CheckWinCondition() {
            if (!Match3Manager.IsInstanceValid || Match3Manager.Instance.ActiveBoard == null) {
                yield return null;
            }
            if (Match3Manager.Instance.WinConditions is SWMultipleWinCondition) {
                SWMultipleWinCondition multipleWinCondition = Match3Manager.Instance.WinConditions as SWMultipleWinCondition;
                if (multipleWinCondition.GetWinConditions()[0] is SWWinScore) {
                    ScoreSystem.OnScoreUpdated += ScoreSystem_OnScoreUpdated;
                    targetScore = (multipleWinCondition.GetWinConditions()[0] as SWWinScore).targetScore;
                }
                else {
                    //Enviar dinero o tile especifica a UI + HandleOnTileDestroyed
                    SendSpecificTileToUI.OnSpecificTileReachedUI += SendSpecificTileToUI_OnSpecificTileReachedUI;
                }

            }
            else if (Match3Manager.Instance.WinConditions is SWWinScore) {
                ScoreSystem.OnScoreUpdated += ScoreSystem_OnScoreUpdated;
                targetScore = (Match3Manager.Instance.WinConditions as SWWinScore).targetScore;
            }
            else {
                //Enviar dinero o tile especifica a UI + HandleOnTileDestroyed
                SendSpecificTileToUI.OnSpecificTileReachedUI += SendSpecificTileToUI_OnSpecificTileReachedUI;
            }
            // Example: a target of 1000 gives milestones 250, 500, 750 and 1000.
            if (targetScore > 0) {
                scoreMilestones = new float[4];
                scoreMilestones[0] = targetScore / 4f;
                scoreMilestones[1] = (2f * targetScore / 4f);
                scoreMilestones[2] = (3f * targetScore / 4f);
                scoreMilestones[3] = targetScore;
            }
        }
        /// <summary>
        /// Blending comes first so ApplyParams writes this frame's values.
        /// </summary>
        private void Update() {
            BlendToAnimationState(clonedAnimState);
            ApplyParams();
        }
        /// <summary>
        /// Every handler is removed whatever branch subscribed it, since removing a handler that
        /// was never added does nothing.
        /// </summary>
        protected override void OnDestroy() {
            base.OnDestroy();
            Match3Logic.OnWinGame -= HandleOnWinGame;
            Match3Logic.OnStableBoard -= HandleOnStableBoard;
            SendSpecificTileToUI.OnSpecificTileReachedUI -= SendSpecificTileToUI_OnSpecificTileReachedUI;
            ScoreSystem.OnScoreUpdated -= ScoreSystem_OnScoreUpdated;
            if (RenneZoUtils.IsInstanceValid && this != null) {
                RenneZoUtils.Instance.CancelInvoke(this, DoBounce);
                RenneZoUtils.Instance.CancelInvoke(this, DoLookAtCameraWorried);
            }
        }
        /// <summary>
        /// Stops at the first milestone the score passes, so one update causes at most one happy
        /// reaction. With milestones 250/500/750/1000 and a jump to 600, only 250 is used up now,
        /// and 500 goes on the next update while the score is still above it.
        /// </summary>
        private void ScoreSystem_OnScoreUpdated() {
            for (int i = 0; i < scoreMilestones.Length; i++) {
                if (Match3Manager.Instance.scoreSystem.Score > scoreMilestones[i]) {
                    scoreMilestones[i] = float.MaxValue;
                    DoLookAtCameraHappy();
                    break;
                }
            }
            
        }

        //----------------
        // ANIMATIONS EVENTS
        //----------------

        /// <summary>
        /// Called from Match3Manager.OnDirectionalDestroyed.
        /// </summary>
        /// <param name="tile"> Tile that gets destroyed. </param>
        public void HandleOnDirectionalDestroyed(AbstractTile tile) {
            // Reacts to directional and special tiles; other tile types are ignored.
            if (tile.tileType == TileType.TILE_DIRECTIONAL || tile.tileType == TileType.TILE_SPECIAL) {
                DoLookAtCameraHappy();
            }
        }

        /// <summary>
        /// Called from Match3Manager.OnBombDestroyed.
        /// </summary>
        /// <param name="tile"> Tile that gets destroyed. </param>
        public void HandleOnBombDestroyed(AbstractTile tile) {
            if (tile.tileType == TileType.TILE_BOMB) {
                DoLookAtCameraHappy();
            }
        }

        /// <summary>
        /// Called when register a tile into UI slot (5/5) in TimeTrial.
        /// </summary>
        /// <param name="arg1"> TileUI SlotUI component. </param>
        /// <param name="arg2"> Abstract Tile. </param>
        private void SendSpecificTileToUI_OnSpecificTileReachedUI(SendSpecificTileToUI arg1, AbstractTile arg2) {
            // Reacts only when the sending component is the one on the first goal frame.
            if (SWGame.Instance.UI.goalFrames[0].GetComponent<SendSpecificTileToUI>() == arg1) {
                DoLookAtCameraHappy();
            }
        }

        /// <summary>
        /// Called from Match3Logic.OnWinGame.
        /// </summary>
        private void HandleOnWinGame() {
            ChangeStateToWin();
        }

        /// <summary>
        /// Called from Match3Logic.OnStableBoard.
        /// </summary>
        private void HandleOnStableBoard() {
            // With a LoseMoves lose condition, 10 or fewer moves left switches to HardTime
            // unless the level is already won.
            LoseMoves loseMoves = Match3Manager.Instance.LoseCondition as LoseMoves;
            // The state change runs first, so a board that just entered HardTime gets its
            // progressive pose on the same call. Win is never left from here.
            if (loseMoves != null && loseMoves.RemainingMoves <= 10) {
                if (fsm.GetCurrentState() != hardTimeState && fsm.GetCurrentState() != winState) {
                    ChangeStateToHardTime();
                }
                if (fsm.GetCurrentState() == hardTimeState) {
                    ProgressiveHardTime();
                }
            }  else if (fsm.GetCurrentState() != idleState && fsm.GetCurrentState() != winState) {
                // Reached with more than 10 moves or no LoseMoves condition; this moves HardTime
                // back to Idle.
                ChangeStateToIdle();
            }
        }

        /// <summary>
        /// Lerps clonedAnimState from Idle to HardTime as Remaining moves goes from 3 to 9.
        /// </summary>
        private void ProgressiveHardTime() {
            // Moves left map to the blend weight: 9 or 10 give 0.5, 8 gives 0.6, 7 gives 0.7, 6
            // gives 0.8, and 5 or fewer give 1, the full HardTime position.
            float t = 1f;
            if ((Match3Manager.Instance.LoseCondition as LoseMoves).RemainingMoves > 8) {
                t =  0.5f;
            }
            else if ((Match3Manager.Instance.LoseCondition as LoseMoves).RemainingMoves > 7) {
                t = 0.6f;
            }
            else if ((Match3Manager.Instance.LoseCondition as LoseMoves).RemainingMoves > 6) {
                t = 0.7f;
            }
            else if ((Match3Manager.Instance.LoseCondition as LoseMoves).RemainingMoves > 5) {
                t = 0.8f;
            }
            else if ((Match3Manager.Instance.LoseCondition as LoseMoves).RemainingMoves > 4) {
                t = 1f;
            }
            // Only the clone's position changes; depth and tilt keep the HardTime pose that Enter
            // copied in.
            clonedAnimState.position = Mathf.Lerp(animIdleState.position, animHardTimeState.position, t);
        }

        //-----------------
        /// STATES MACHINE
        //-----------------

        public void ChangeStateToOut(Hashtable hashtable = null) {
            fsm.ChangeState(outState, hashtable);
        }
        /// <summary>
        /// Entering Idle also plays the go-to-idle and accelerate sounds; HardTime plays decelerate
        /// instead.
        /// </summary>
        public void ChangeStateToIdle(Hashtable hashtable = null) {
            fsm.ChangeState(idleState, hashtable);
            AudioEventsBroadcaster.SendAudioEvent(goToIdleAudioEvent, MasterSoundManager.EventOption.PLAY);
            AudioEventsBroadcaster.SendAudioEvent(acelerateAudioEvent, MasterSoundManager.EventOption.PLAY);
        }
        public void ChangeStateToHardTime(Hashtable hashtable = null) {
            fsm.ChangeState(hardTimeState, hashtable);
            AudioEventsBroadcaster.SendAudioEvent(decelerateAudioEvent, MasterSoundManager.EventOption.PLAY);
        }
        /// <summary>
        /// goToWinAudioEvents needs at least one entry, or the random index is out of range.
        /// </summary>
        public void ChangeStateToWin(Hashtable hashtable = null) {
            fsm.ChangeState(winState, hashtable);
            AudioEventsBroadcaster.SendAudioEvent(goToWinAudioEvents[UnityEngine.Random.Range(0, goToWinAudioEvents.Length)], MasterSoundManager.EventOption.PLAY);
        }
       
        //------------------------------
        /// ANIMATION STATES DESCRIPTION
        //------------------------------

        private RunningState CloneRunningState(RunningState state) {
            return new RunningState() { depth = state.depth, tilt = state.tilt, position = state.position };
        }
        /// <summary>
        /// Any earlier clone edits, such as a zig-zag depth or a progressive position, are dropped
        /// when a new pose is chosen.
        /// </summary>
        public void ChangeCurrentAnimState(RunningState _state) {
            currentAnimState = _state;
            clonedAnimState = CloneRunningState(_state);
        }
        /// <summary>
        /// Lerping by Time.deltaTime closes a fixed share of the remaining gap each frame, so
        /// values ease in and slow down near the target. Gaps under 0.01 are left as they are.
        /// </summary>
        private void BlendToAnimationState(RunningState _state) {
            if (Mathf.Abs(positionValue - _state.position) > 0.01f) {
                positionValue = Mathf.Lerp(positionValue, _state.position, Time.deltaTime);
            }
            if (Mathf.Abs(depthValue - _state.depth) > 0.01f) {
                depthValue = Mathf.Lerp(depthValue, _state.depth, Time.deltaTime);
            }
            if (Mathf.Abs(tilt.sqrMagnitude - _state.tilt.sqrMagnitude) > 0.01f) {
                tilt = Vector2.Lerp(tilt, _state.tilt, Time.deltaTime);
            }
            TiltFromDepthVariation(_state);
        }
        private void TiltFromDepthVariation(RunningState _state) {
            // Aims the vertical tilt at the depth still to travel. With a multiplier of 1.5, a
            // target depth of 0.8 and a current depth of 0.4, the target tilt.y is 0.6, and it
            // falls back to 0 as the actor arrives. It is written after the tilt blend, so the
            // blend uses last frame's target.
            _state.tilt = new Vector2(_state.tilt.x, tiltByDepthChangeMultiplier * (_state.depth - depthValue));
        }
        private void ApplyAnimationState(RunningState _state) {
            positionValue = _state.position;
            depthValue = _state.depth;
            tilt = _state.tilt;
        }

        /// <summary>
        /// Se aplican los parámetros .
        /// </summary>
        private void ApplyParams() {
            // X comes from the left and right corners by positionValue; Z comes from the front and
            // back corners by depthValue. Height is kept.
            newX = Mathf.Lerp(leftCorner.position.x, rightCorner.position.x, positionValue);
            newZ = Mathf.Lerp(frontCorner.position.z, backCorner.position.z, depthValue);
            myTransform.position = new Vector3(newX, myTransform.position.y, newZ);
            // Scale shrinks with depth: 1 at the front, 0.5 at the back, 0.75 at depth 0.5.
            myTransform.localScale = Vector3.one * Mathf.Lerp(1f, 0.5f, depthValue);
            if (!string.IsNullOrEmpty(xTiltAnimParam)) {
                myAnimator.SetFloat(xTiltAnimParam, tilt.x);
            }
            if (!string.IsNullOrEmpty(zTiltAnimParam)) {
                myAnimator.SetFloat(zTiltAnimParam, tilt.y);
            }
        }

        //----------------
        // AUTO BOUNCE
        //----------------

        /// <summary>
        /// Gives each bounce a randomized variation
        /// </summary>
        public void DoBounce() {
            // Counts 1 to 3 pick variation 0, 1 or 2; the fourth bounce picks 3 or 4 and resets
            // the counter.
            bounceCounter++;
            int variation;
            if (bounceCounter <= 3) {
                variation = UnityEngine.Random.Range(0, 3);
            }
            else {
                variation = UnityEngine.Random.Range(3, 5);
                bounceCounter = 0;
            }
            if (!string.IsNullOrEmpty(bounceAltAnimEvent)) {
                myAnimator.SetFloat(bounceAltAnimEvent, variation);
            }
            if (!string.IsNullOrEmpty(bounceAnimEvent)) {
                myAnimator.SetTrigger(bounceAnimEvent);
            }

            // Each bounce schedules the next one after a new random delay; OnDestroy cancels the
            // chain.
            RenneZoUtils.Instance.Invoke(this, DoBounce, UnityEngine.Random.Range(bounceFrequency.x, bounceFrequency.y));
        }

        /// <summary>
        /// Called from HardTimeState.
        /// </summary>
        void DoLookAtCameraWorried() {
            myAnimator.SetFloat("Match Variation", 0);
            myAnimator.SetTrigger(worriedAnimEvent);

            // worriedAudioEvents must not be empty.
            AudioEventsBroadcaster.SendAudioEvent(worriedAudioEvents[UnityEngine.Random.Range(0, worriedAudioEvents.Length)], MasterSoundManager.EventOption.PLAY);
        }

        /// <summary>
        /// Called from ScoreSystem_OnScoreUpdated & HandleOnDirectionalDestroyed & HandleOnBombDestroyed.
        /// </summary>
        void DoLookAtCameraHappy() {
            // Random integer variation 0, 1 or 2, since the integer Random.Range excludes its
            // maximum.
            int variation = UnityEngine.Random.Range(0, 3);
            if (!string.IsNullOrEmpty(happyVariations)) {
                myAnimator.SetFloat(happyVariations, variation);
            }
            if (!string.IsNullOrEmpty(happyAnimEvent)) {
                myAnimator.SetTrigger(happyAnimEvent);
            }

            // happyAudioEvents must not be empty.
            AudioEventsBroadcaster.SendAudioEvent(happyAudioEvents[UnityEngine.Random.Range(0, happyAudioEvents.Length)], MasterSoundManager.EventOption.PLAY);
        }

        /// <summary>
        /// Called from HardTimeState.Enter.
        /// </summary>
        public void InvokeRepeatingLookAtCamera() {
            // Cancelled by CancelInvokeRepeatingLookAtCamera and by OnDestroy.
            RenneZoUtils.Instance.InvokeRepeating(this, DoLookAtCameraWorried, 2, 3);
        }

        /// <summary>
        /// Called from HardTimeState.Exit.
        /// </summary>
        public void CancelInvokeRepeatingLookAtCamera() {
            RenneZoUtils.Instance.CancelInvoke(this, DoLookAtCameraWorried);
        }
        //----------------
        // ZIZ ZAG
        //----------------

        /// <summary>
        /// Called from IdleState.Enter.
        /// </summary>
        public void StartZigZag() {
            // The handle is kept so StopZigZag can end this coroutine only.
            zigzagRoutine = StartCoroutine(DoZigZag());
        }

        /// <summary>
        /// Coroutine to make the action perform an depth zig zag. Starts in IdleState.
        /// </summary>
        /// <returns>Returns IEnumerator to DoZigZag.</returns>
        IEnumerator DoZigZag() {
            while (true) {
                // Alternates between phases. At rest, it waits a zigZagWaitTime, picks a random
                // depth in zigZagDepth and fires the "BigRock" moving group. When away, it waits a
                // zigZagTime and sets the rest depth back. The exact equality holds because the
                // rest depth is copied straight from currentAnimState.
                if (clonedAnimState.depth == currentAnimState.depth) {
                    yield return new WaitForSeconds(UnityEngine.Random.Range(zigZagWaitTime.x, zigZagWaitTime.y));
                    clonedAnimState.depth = UnityEngine.Random.Range(zigZagDepth.x, zigZagDepth.y);
                    RunningController.TriggerMovingGroup("BigRock");
                }
                else {
                    yield return new WaitForSeconds(UnityEngine.Random.Range(zigZagTime.x, zigZagTime.y));
                    clonedAnimState.depth = currentAnimState.depth;
                }
            }
        }

        private Coroutine zigzagRoutine;

        /// <summary>
        /// Called from IdleState.Exit.
        /// </summary>
        public void StopZigZag() {
            // Does nothing if zig-zag never started.
            if (zigzagRoutine != null) {
                StopCoroutine(zigzagRoutine);
            }
        }

        private void InitFSM() {
            fsm = FSM.CreateFSM(this);
            fsm.fsmName = "Runner FSM";
            // The serialized state instances are the ones registered, so the ChangeStateTo methods
            // and the state comparisons refer to these same objects.
            fsm.AddFSMState(new FSM.FSMState[] { outState, idleState, hardTimeState, winState });
        }
    }
}
