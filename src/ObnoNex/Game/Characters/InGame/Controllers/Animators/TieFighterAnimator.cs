/*
 * Animator for an enemy fighter that leaves the scene, strikes a board tile and comes back.
 * AttackAnim reads the target tile, plays the exit trigger, locks input and marks the board
 * unstable. After delayToAttack it hides the model and chains the target, travel and shoot helper
 * animations, then ends the action and re-enters after timeToEnterAfterAttack. IdleAnim later
 * releases input and the state lock; evading and destruction set that lock, and destruction also
 * plays a hit or die effect and flies the fighter off screen.
 */
using UnityEngine;
using DG.Tweening;

using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;

namespace ObnoNex.Game.Characters.InGame.Controllers.Animators
{
    public class TieFighterAnimator : ShooterAnimator
    {
        public GameObject hitEffectPrefab;
        public GameObject dieEffectPrefab;

        const string evadeAudioEvent = "TieFighterFlyBy";
        const string flyAudioEvent = "TieFighterFlyLoop";
        const string destroyAudioEvent = "TieFighterDestroyed";
        const string destroyTileAudioEvent = "TieFighterDestroysTile";
        const string explosionAudioEvent = "TieFighterExplosionLayout";

        /// <summary>
        /// Blocks AttackAnim from running again until the fighter has re-entered or the attack is
        /// forced to finish.
        /// </summary>
        bool attacking = false;

        
        /// <summary>
        /// Picks between the die set (die trigger, explosion sound, die effect) and the hit set in
        /// SpawnExitEffect.
        /// </summary>
        public bool dieOnLastHit = true;

        [Header("Animations")]
        public string enterTrigger = "Enter";
        public string exitTrigger = "Exit";
        public string evadeTrigger = "Evade";
        public string hitTrigger = "Hit";
        public string dieTrigger = "Die";
        public string animAltTrigger = "Anim Alt";

        [Header("Attack Properties")]
        public string tileKeyData = "TileToAttack";
        public float delayToAttack = 0.5f;
        public float timeToEnterAfterAttack = 1.5f;
        public float timeToEnableLockState = 1.5f;
        protected float zOffsetOnMoveOnAttackAnim = 10.0f;



        [AnimatorMethod]
        public void AttackAnim()
        {
            if (!attacking)
            {
                // The character's state stays locked for the whole attack; in this class only
                // IdleAnim clears the lock.
                LockCharacterChangeState(true);
                attacking = true;
                // The (-1,-1) fallback means no tile was stored, and that case goes to
                // ForceFinish.
                Vector2 target = MyCharacter.Actions.GetTemporalData(tileKeyData, new Vector2(-1, -1));
                if (!target.Equals(new Vector2(-1, -1)))
                {
                    var boardData = Match3Manager.Instance.boardData;
                    // Row-first lookup: y picks the row and x the column.
                    var piece = boardData[(int)target.y, (int)target.x];
                    if (piece != null)
                    {
                        var charTransform = MyAnimator.transform;
                        Vector3 charStartPos = charTransform.position;

                        MyAnimator.SetTrigger(exitTrigger);                        
                        
                        Vector3 destPos = charStartPos;
                        destPos.z -= zOffsetOnMoveOnAttackAnim;                        

                        RenneZoUtils.Instance.LockInput(false);
                        Match3Manager.Instance.logic.IsBoardStable = false;

                        // Taken now, so the whole chain aims at where the tile was when the attack
                        // began, even if the piece moves later.
                        Vector3 piecePos = piece.transform.position;
                        RenneZoUtils.Instance.DoAfterSeconds(delayToAttack, () =>
                        {
                            // The model stays hidden during the strike and is shown again only in
                            // the last delayed callback.
                            MyAnimator.gameObject.SetActive(false);

                            shootAnim.DoTargetAnim(piecePos, () =>
                            {

                                travelAnim.DoTravelAnim(piecePos, () =>
                                {
                                    Vector3 travellerPos = travelAnim.TravellerGO.transform.position;
                                    // The shot starts where the travel helper's object ended up
                                    // and ends at the tile.
                                    shootAnim.DoShootAnim(travellerPos, piecePos, () =>
                                    {
                                        // The action ends right after the shot, before the
                                        // re-entry delay, so attacking stays true until the
                                        // fighter has entered again.
                                        RaiseManualFinish();


                                        RenneZoUtils.Instance.DoAfterSeconds(timeToEnterAfterAttack, () =>
                                        {
                                            //Volvemos a enter
                                            MyAnimator.gameObject.SetActive(true);
                                            MyAnimator.SetTrigger(enterTrigger);
                                            attacking = false;
                                        });
                                    });
                                });
                            });
                        });
                    }
                    else
                    {
                        // If the tile is missing or there is no target, the action finishes and
                        // the state lock stays on. The attacking flag is cleared.
                        ForceFinish();
                    }
                }
                else
                {
                    ForceFinish();
                }
            }
        }

        [AnimatorMethod]
        public void IdleAnim()
        {
            // Unlocking input, checking stability and clearing the state lock all happen together
            // after timeToEnableLockState seconds, not at once.
            RenneZoUtils.Instance.DoAfterSeconds(timeToEnableLockState, () =>
            {
                RenneZoUtils.Instance.UnlockInput(false);
                Match3Manager.Instance.logic.TryCheckStableBoard();
                LockCharacterChangeState(false);                
            });
        }

        [AnimatorMethod]
        public void EvadeAnim()
        {
            MyAnimator.SetTrigger(evadeTrigger);
            LockCharacterChangeState(true);
        }

        [AnimatorMethod]
        public void DestroyAnim()
        {
            Debug.Log("TIE DESTROIY ANIM!!!!!!");
            SpawnExitEffect();
            LockCharacterChangeState(true);
        }

        private void SpawnExitEffect()
        {
            string trigger = dieOnLastHit ? dieTrigger : hitTrigger;

            MyAnimator.SetTrigger(trigger);

            string audioEvent = dieOnLastHit ? explosionAudioEvent : destroyAudioEvent;
            AudioEventsBroadcaster.SendAudioEvent(audioEvent);

            GameObject effectPrefab = dieOnLastHit ? dieEffectPrefab : hitEffectPrefab;

            // The chosen prefab's particle system is moved under the spawn point at zero local
            // offset and put on this object's layer before it plays.
            var ps = Instantiate(effectPrefab).GetComponentInChildren<ParticleSystem>();

            ps.transform.SetParent(spawnTransform.transform);
            ps.transform.localPosition = Vector3.zero;
            ps.gameObject.layer = gameObject.layer;
            ps.Play();
            
            Camera cam = RenneZoUtils.Instance.GetCameraLayer(MyCharacter.gameObject.layer);
            // A viewport x above 0.5 means the right half of that layer's camera, so the character
            // moves 100 units further right; otherwise it moves 100 left. Example: a vp.x of 0.7
            // gives x + 100.
            Vector2 vp = (Vector2)cam.WorldToViewportPoint(MyCharacter.transform.position);
            Vector3 exitDir = MyCharacter.transform.position;
            exitDir.x += vp.x > 0.5f ? 100 : -100;

            // SetSpeedBased turns 20 into a speed in units per second, so the 100-unit move takes
            // about 5 seconds.
            MyCharacter.transform.DOMove(exitDir, 20f).SetSpeedBased();
        }

        /// <summary>
        /// Both failure branches of AttackAnim use this; clearing attacking lets a later attack
        /// start.
        /// </summary>
        void ForceFinish()
        {
            attacking = false;
            LockCharacterChangeState(true);
            RaiseManualFinish();
        }

        private void LockCharacterChangeState( bool locked )
        {
            if (MyCharacter != null)
            {
                // A missing character leaves the flag unchanged.
                MyCharacter.Actions.isChangeStateLock = locked;
            }
        }
    }

}
