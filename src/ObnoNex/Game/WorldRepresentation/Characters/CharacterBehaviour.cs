/*
 * Keeps a character in step with the game's boards and broadcasts its state through static events.
 * Awake fills in the animator and the destroy-tiles condition and finds the behaviour among its
 * children. It also subscribes to lose-game, free-fall, active-board and UI-loaded events, and
 * OnDestroy removes all four. When the active board changes, the component waits until the game UI
 * exists and then enables itself only if that board is the one given to SetBoard. The resulting
 * OnEnable or OnDisable event is what switches CharacterDestroyTilesCondition on or off. Losing
 * the game or a free fall clears canDie, and no shown path sets it back.
 */
using System;
using System.Collections;
using UnityEngine;
using ObnoNex.Game.WorldRepresentation.Characters.Conditions;
using ObnoNex.Game.Match3Engine.GameFlow;

namespace ObnoNex.Game.WorldRepresentation.Characters
{
    /// <summary>
    /// The attribute makes Unity add a CharacterDestroyTilesCondition next to this component, so
    /// the GetComponent call in Reset has something to find.
    /// </summary>
    [RequireComponent(typeof(CharacterDestroyTilesCondition))]
    public class CharacterBehaviour : MonoBehaviour
    {
        public string voiceAudioEvent;
        public string hitVoiceAudioEvent;
        public string dieVoiceAudioEvent;

        public Animator myAnimator;
        public CharacterDestroyTilesCondition destroyTilesCondition { get; set; }

        /// <summary>
        /// Arguments are the character, the tiles still to destroy (number minus current) and the
        /// target tile color. An immortal character reports 0 and 0.
        /// </summary>
        public static event System.Action<CharacterBehaviour,int, int> OnDestroyConditionInitialized;
        /// <summary>
        /// Arguments are the character, the remaining count, whether to apply it at once, and how
        /// many tiles the update stands for.
        /// </summary>
        public static event System.Action<CharacterBehaviour, int, bool, int> OnUpdateTileCounter;
        public static event System.Action<CharacterBehaviour> OnDead;

        /// <summary>
        /// Every CharacterDestroyTilesCondition hears this static event for every character, so
        /// each one compares the argument with its own characterBehaviour.
        /// </summary>
        public static event System.Action<CharacterBehaviour> OnEnable;
        public static event System.Action<CharacterBehaviour> OnDisable;

        public static event System.Action<CharacterBehaviour> OnCharacterDone;
        protected ObnoNex.Game.WorldRepresentation.Characters.Behaviours.AbstractBaseBehaviour behaviour;

        protected Board myBoard;
        protected bool isEnabled;

        public bool charBlocksInput = true;

        /// <summary>
        /// Starts true. Only BecomeInmortal changes it, setting it to false, and only for the rest
        /// of this object's life.
        /// </summary>
        protected bool canDie = true;

        public ObnoNex.Game.WorldRepresentation.Characters.Behaviours.AbstractBaseBehaviour Behaviour
        {
            get
            {
                return this.behaviour;
            }
        }

        public bool CanDie
        {
            get { return this.canDie; }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
        }

        /// <summary>
        /// Unity calls Reset in the editor, and Awake calls it too. Because destroyTilesCondition
        /// is an auto-property, Unity does not serialize it, so this runtime call is what assigns
        /// it.
        /// </summary>
        void Reset()
        {
            if (myAnimator == null)
            {
                myAnimator = GetComponentInChildren<Animator>();
            }

            if (destroyTilesCondition == null)
            {
                destroyTilesCondition = GetComponent<CharacterDestroyTilesCondition>();
            }
        }

        public virtual void Awake()
        {
            Reset();
           
            // GetComponentInChildren also searches this GameObject itself, not only its children.
            this.behaviour = this.GetComponentInChildren<ObnoNex.Game.WorldRepresentation.Characters.Behaviours.AbstractBaseBehaviour>();

            // These handlers go on static events, so they stay attached until OnDestroy removes
            // them.
            Match3Logic.OnLoseGame += HandleOnLoseGame;
            Match3Logic.OnFreeFall += HandleOnFreeFall;
            
            AbstractMatch3Loader.OnActiveBoardChange += HandleOnActiveBoardChange;
            ObnoNex.UI.GameUiController.OnGameUiLoaded += HandleOnGameUiLoaded;
        }

        public void OnDestroy()
        {
            Match3Logic.OnLoseGame -= HandleOnLoseGame;
            Match3Logic.OnFreeFall -= HandleOnFreeFall;
            
            AbstractMatch3Loader.OnActiveBoardChange -= HandleOnActiveBoardChange;
            ObnoNex.UI.GameUiController.OnGameUiLoaded -= HandleOnGameUiLoaded;
        }

        private void UpdateState(bool enable)
        {
            isEnabled = enable;

            if (enable)
            {
                if (OnEnable != null)
                    OnEnable(this);
            }
            else
            {
                if (OnDisable != null)
                    OnDisable(this);
            }
        }

        /// <summary>
        /// The state change is deferred until the SWGame UI is non-null. It then enables this
        /// character only when the new active board is the same object passed to SetBoard.
        /// </summary>
        void HandleOnActiveBoardChange(Board activeBoard)
        {
            StartCoroutine(WaitForGameUiInitialized(() =>
            {
                UpdateState(activeBoard == myBoard);                
            }));
        }

        /// <summary>
        /// Tells listeners how many tiles are left and which color is targeted. For example, with
        /// number 20 and current 5 it reports 15. It then pushes CurrentLife, the same difference,
        /// as an immediate counter update.
        /// </summary>
        void HandleOnGameUiLoaded()
        {
            if (destroyTilesCondition.inmortal == false)
            {
                if (OnDestroyConditionInitialized != null)
                    OnDestroyConditionInitialized(this, destroyTilesCondition.tilePair.number - destroyTilesCondition.tilePair.current,destroyTilesCondition.tilePair.tileColor);
            }
            else
            {
                if (OnDestroyConditionInitialized != null)
                    OnDestroyConditionInitialized(this, 0,0);
            }
            UpdateTileCounter(destroyTilesCondition.CurrentLife,true);


        }

        void HandleOnFreeFall()
        {
            BecomeInmortal();
        }

        void HandleOnLoseGame()
        {
            BecomeInmortal();
        }

        /// <summary>
        /// WaterSplashBehaviour calls this when leaving its action state.
        /// </summary>
        public virtual void RaiseOnCharacterDone()
        {
            if (OnCharacterDone != null)
                OnCharacterDone(this);
        }

        public virtual void Hit()
        {
            if (myAnimator != null) 
            {
                myAnimator.SetTrigger("Hit");
            }
        }

        /// <summary>
        /// Plays the death voice, triggers the Die animation and raises OnDead. It does not check
        /// canDie, so callers must decide that.
        /// </summary>
        public virtual void Die()
        {
            AudioEventsBroadcaster.SendAudioEvent(dieVoiceAudioEvent, MasterSoundManager.EventOption.PLAY, null);

            if (myAnimator != null) 
            {
                myAnimator.SetTrigger("Die");
            }
            if (OnDead != null) 
            {
                OnDead(this);
            }
        }

        /// <summary>
        /// tilesCount defaults to 0. CharacterDestroyTilesCondition passes 1 on each counted
        /// update.
        /// </summary>
        public virtual void UpdateTileCounter(int count, bool inmediate, int tilesCount = 0)
        {
            if (OnUpdateTileCounter != null)
                OnUpdateTileCounter(this, count, inmediate, tilesCount);
        }

	    /// <summary>
	    /// Must be called before an active-board change, because HandleOnActiveBoardChange compares
	    /// against this reference.
	    /// </summary>
	    public void SetBoard(Board b)
	    {
	        myBoard = b;
	    }

        private void BecomeInmortal()
        {
            canDie = false;
        }

	    public void DoSound()
        {
            AudioEventsBroadcaster.SendAudioEvent(voiceAudioEvent, MasterSoundManager.EventOption.PLAY, null);
        }

        public void PlayHitVoice()
        {
            AudioEventsBroadcaster.SendAudioEvent(hitVoiceAudioEvent, MasterSoundManager.EventOption.PLAY, null);
        }

        /// <summary>
        /// Polls once per frame and has no timeout, so onDone runs only once the UI has been set.
        /// </summary>
        protected IEnumerator WaitForGameUiInitialized(Action onDone)
        {
            while (ElmeNex.Core.Utils.Singleton<SWGame>.Instance.UI == null)
            {
                yield return null;
            }
            onDone();
        }
    }
}
