/*
 * Drives a character whose action sends a tentacle to catch a tile, without leaving a head tile
 * behind. Entering the action state blocks board shuffle, raises the logic's UnstableLock and
 * stops board reduction, then picks a target and sends the tentacle. The tentacle's end event
 * splashes and returns the state to idle, and leaving the action state undoes the locks and asks
 * for a stability check. Matching tiles that reach the UI spawn hit particles. On death, a delayed
 * environment splash plays and the character object is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Game.WorldRepresentation.Characters.Conditions;
using ObnoNex.Game.Match3Engine.LevelControllers;
using ObnoNex.Game.Match3Engine.LevelControllers.Abstract;

namespace ObnoNex.Game.WorldRepresentation.Characters.Behaviours
{
	public class DianogaBehavior : AbstractBaseBehaviour
	{
		[Space(5)]
		[Header("DianogaBehavior Settings")]
		
		public GameObject dianogaMovingPrefab;
		public GameObject dianogaBrokenTileParticle;
		
		public AbstractTile dianogaTile;
		public Vector3 spawnOffSet;

		[Space(5)]
		public float appearTime;
		public float disappearTime;
		
		public GameObject tentaclePrefab;
		protected GameObject tentacleInstance;

        [Space(5)]
        public GameObject splashParticlesBoardPrefab;
        public GameObject splashParticlesEnviromentPrefab;
        public Transform enviromentSplashPosition;

        [Space(5)]
        public GameObject breakGreenTileParticlesPrefab;

        [Space(5)]
        public AbstractTile receiverTile;
        public bool isByColor;
        public int receiverColor;
        [Space(5)]
        public Transform breakGreenTileParticlesSpawnPosition;

        /// <summary>
        /// This character's share of the shared ShuffleBlock counter. Change it only through
        /// IsBlockingShuffle.
        /// </summary>
        bool isBlockingShuffle;

        float deadAnimTime = 0;
        CharacterDestroyTilesCondition destroyCondition = null;

		
		/// <summary>
		/// ShuffleBlock changes only on a real transition, adding 1 for false to true and
		/// subtracting 1 for true to false, so repeated sets of the same value leave the shared
		/// count unchanged.
		/// </summary>
		public bool IsBlockingShuffle
		{
			get
			{
				return isBlockingShuffle;
			}
			set
			{
				if (!isBlockingShuffle && isBlockingShuffle != value)
					Singleton<Match3Manager>.Instance.boardShuffleController.ShuffleBlock += 1;
				if (isBlockingShuffle && isBlockingShuffle != value)
					Singleton<Match3Manager>.Instance.boardShuffleController.ShuffleBlock -= 1;
				isBlockingShuffle = value;
			}
		}
		
		public override void InitComponent(Core.Json.Levels.CharactersSerializer.AbstractCharacterSerializer jsonData, int boardNumber)
		{
			base.InitComponent(jsonData, boardNumber);
			this.destroyCondition = this.myCharacterBehaviour.gameObject.GetComponent<CharacterDestroyTilesCondition>();
			// Seconds between death and the environment splash that precedes the character's
			// destruction.
			this.deadAnimTime = 3.15f;

            // Subscribed when the component is initialised and removed in OnDestroy.
            SendSpecificTileToUI.OnSpecificTileReachedUI += HandleOnSpecificTileReachedUI;
		}

        protected override void OnDestroy()
        {
            base.OnDestroy();

			// The tentacle handler is also removed here, in case the object is destroyed in the
			// middle of a catch.
			DianogaTentacleBehaviour.OnTentacleEnded -= HandleOnTentacleEnded;
            SendSpecificTileToUI.OnSpecificTileReachedUI -= HandleOnSpecificTileReachedUI;
			StopAllCoroutines();
        }

        private void HandleOnSpecificTileReachedUI(SendSpecificTileToUI sendSpecificTileToUI, AbstractTile tile)
        {
            GameObject hitTransitionParticle;
            // Matches a tile from any sender on receiverColor when isByColor is set, otherwise on
            // receiverTile's type. Each match spawns a particle removed after 5 seconds.
            if (this.isByColor && tile.tileColor == this.receiverColor)
            {
                hitTransitionParticle = Instantiate(this.breakGreenTileParticlesPrefab, this.breakGreenTileParticlesSpawnPosition.position, this.myCharacterBehaviour.transform.rotation);
                hitTransitionParticle.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
                Destroy(hitTransitionParticle, 5.0f);
            }
            else if (!this.isByColor && tile.tileType == this.receiverTile.tileType)
            {
                hitTransitionParticle = Instantiate(this.breakGreenTileParticlesPrefab, this.breakGreenTileParticlesSpawnPosition.position, this.myCharacterBehaviour.transform.rotation);
                hitTransitionParticle.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
                Destroy(hitTransitionParticle, 5.0f);
            }
        }
		
		protected void SpawnTentacle()
		{
			this.tentacleInstance = Instantiate(this.tentaclePrefab);
            this.tentacleInstance.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
			SpawnSplashParticles();
		}
		
		protected void TentacleCatch(AbstractTile tileToCatch)
		{
			// With no target, the tentacle is not sent and no OnTentacleEnded handler is added, so
			// HandleOnTentacleEnded does not run for this action.
			if(tileToCatch == null)
                return;
					
			if(this.tentacleInstance == null)
				SpawnTentacle();
			
			this.tentacleInstance.GetComponent<DianogaTentacleBehaviour>().CatchTile(this, tileToCatch);
			
			// Added for each catch and removed in HandleOnTentacleEnded, so handlers do not pile
			// up on the static event.
			DianogaTentacleBehaviour.OnTentacleEnded += HandleOnTentacleEnded;
		}
		
		private void HandleOnTentacleEnded(AbstractBaseBehaviour dianoga, DianogaTentacleBehaviour tentacle)
		{
			// The event is static and shared, so only this character's tentacle is handled.
			if(dianoga != this)
				return;
			
			// isDiying set moves the splash under the effects pool, so it stays where it appeared
			// instead of following the tentacle.
			SpawnSplashParticles(true, true);

            DianogaTentacleBehaviour.OnTentacleEnded -= HandleOnTentacleEnded;

			ChangeStateToIdle();
		}
		
		private void DianogaCatch()
		{
			SelectCandidateTile();
            
			TentacleCatch(this.currentTile);
		}
		
		protected IEnumerator SpawnSplashParticlesDelayed(float delay, bool boardCamera = true)
		{
			yield return new WaitForSeconds(delay);
			
            SpawnSplashParticles(boardCamera);
		}
		
		protected void SpawnSplashParticles(bool boardCamera = true, bool isDiying = false)
		{
			// Board splashes start at the tentacle's origin and need tentacleInstance. The
			// environment splash uses enviromentSplashPosition and the prefab's own rotation.
			if(boardCamera)
			{
                GameObject item = Instantiate(this.splashParticlesBoardPrefab);
                item.transform.SetParent(this.tentacleInstance.transform);
                item.transform.localPosition = Vector3.zero;
                Destroy(item, 5.0f);

                if (isDiying)
                {
                    item.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
                }
			}
			else
			{
                GameObject item = Instantiate(this.splashParticlesEnviromentPrefab, this.enviromentSplashPosition.position, this.splashParticlesEnviromentPrefab.transform.rotation);
                item.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
                Destroy(item, 5.0f);
			}
			
		}
        
        IEnumerator DianogaDeathAnims()
        {
            // Waits deadAnimTime and plays the environment splash, then destroys the character
            // object.
            yield return StartCoroutine(SpawnSplashParticlesDelayed(this.deadAnimTime, false));
            
            Destroy(this.myCharacterBehaviour.gameObject);
        }

        public override void UpdateFromJson(Core.Json.Levels.CharactersSerializer.AbstractCharacterSerializer jsonData, int boardNumber)
        {
            base.UpdateFromJson(jsonData, boardNumber);
        }
				
		protected override void SeekTarget(List<List<AbstractTile>> candidates)
		{
			// Takes a random tile from the first non-empty candidate list. If every list is empty,
			// currentTile keeps its previous value.
			for(int i = 0; i < candidates.Count; i++)
				if(candidates[i].Count > 0)
				{
					currentTile = candidates[i][UnityEngine.Random.Range(0, candidates[i].Count)];
					break;
				}
		}

        protected override void DoAction()
        {
            ChangeStateToAction();
        }

        public override void Die()
        {
            base.Die();

            myCharacterBehaviour.Die();
            
            // The shuffle block is released and the tile sender for this condition's pair is shut
            // down before the death animation starts.
            IsBlockingShuffle = false;
			SendSpecificTileToUI.ShutDownSpecificTileSenderToUI(this.destroyCondition.tilePair);

            DianogaTentacleBehaviour.OnTentacleEnded -= HandleOnTentacleEnded;
            StartCoroutine(DianogaDeathAnims());

            ChangeStateToDead();
        }
		
		protected override void InitActionState()
        {

        }
		
		protected override void EnterActionState(Hashtable _parameters)
        {
			// Each increment here is paired with the decrement in ExitActionState. canReduceBoard
			// is a static flag shared by all characters.
			IsBlockingShuffle = true;
			
            Singleton<Match3Manager>.Instance.logic.UnstableLock += 1;
	DynamicBoardController.canReduceBoard = false;
			DianogaCatch();
        }

        protected override void UpdateActionState()
        {

        }

        protected override void ExitActionState(ElmeNex.StatesMachine.FSM.FSMState _nextState)
        {
            Singleton<Match3Manager>.Instance.logic.UnstableLock -= 1;
	DynamicBoardController.canReduceBoard = true;			IsBlockingShuffle = false;

            // Signals that the character has finished its turn, then lets the logic check
            // stability again now that the lock is released.
            myCharacterBehaviour.RaiseOnCharacterDone();
            
            Singleton<Match3Manager>.Instance.logic.TryCheckStableBoard();
        }
	}
}
