/*
 * Drives a character whose action sends a tentacle to catch a tile and then spawns a head tile at
 * that tile's board position. Entering the action state blocks board shuffle, raises the logic's
 * UnstableLock and stops board reduction. DianogaCatch then picks a target, removes the previous
 * head and sends the tentacle. When the tentacle reports that it has ended, a new head is spawned
 * and the state returns to idle. Leaving the action state undoes the locks and asks the logic to
 * check board stability. On death, the last head plays its Die animation and splashes, and then
 * the character object is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Game.WorldRepresentation.Characters.Conditions;
using ObnoNex.Game.Match3Engine.LevelControllers.Abstract;
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles;
using ObnoNex.Game.Match3Engine.LevelControllers;


namespace ObnoNex.Game.WorldRepresentation.Characters.Behaviours
{
	public class DianogaAlternativeBehavior : AbstractBaseBehaviour
	{
		[Space(5)]
		[Header("DianogaAlternativeBehavior Settings")]
		
		public GameObject dianogaMovingPrefab;
		public GameObject dianogaBrokenTileParticle;
		
		public AbstractTile dianogaTile;
		public Vector3 spawnOffSet;

		[Space(5)]
		public GameObject wavesParticlesPrefab;
		public GameObject splashParticlesPrefab;
		public Transform enviromentSplashPosition;

		[Space(5)]
		public GameObject breakGreenTileParticlesPrefab;

		[Space(5)]
		public AbstractTile receiverTile;
		public bool isByColor;
		public int receiverColor;
		[Space(5)]
		public Transform breakGreenTileParticlesSpawnPosition;
		
		public GameObject tentaclePrefab;
		protected GameObject tentacleInstance;
		
		/// <summary>
		/// This character's share of the shared ShuffleBlock counter. Change it only through
		/// IsBlockingShuffle.
		/// </summary>
		bool isBlockingShuffle;

        float deadAnimTime = 0;
        /// <summary>
        /// The head tile spawned by the last finished catch. DestroyHead, the death splash and
        /// SpawnSplashParticles with boardCamera false all read it.
        /// </summary>
        AbstractTile lastHead;
        CharacterDestroyTilesCondition destroyCondition = null;

        /// <summary>
        /// The setter changes ShuffleBlock only on a real transition: false to true adds 1 and true
        /// to false subtracts 1. Setting the same value twice changes nothing, so entering the
        /// action state, leaving it and Die can all set it without the shared count drifting.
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
			// The condition supplies CurrentLife and the tile pair, so InitComponent must run
			// before DestroyHead or Die.
			this.destroyCondition = this.myCharacterBehaviour.gameObject.GetComponent<CharacterDestroyTilesCondition>();
			// Seconds the head's Die animation runs before the death splash and the character's
			// destruction.
			this.deadAnimTime = 1.15f;
		}

        protected override void Subscribe()
        {
            base.Subscribe();
            SendSpecificTileToUI.OnSpecificTileReachedUI += HandleOnSpecificTileReachedUI;
            CharacterBehaviour.OnDead += HandleOnDead;
        }

        protected override void Unsubscribe()
        {
            base.Unsubscribe();
            // Here and in Die the tentacle handler is removed outside HandleOnTentacleEnded, which
            // covers a tentacle that is still catching when the character unsubscribes, dies or is
            // destroyed.
            DianogaTentacleBehaviour.OnTentacleEnded -= HandleOnTentacleEnded;
            SendSpecificTileToUI.OnSpecificTileReachedUI -= HandleOnSpecificTileReachedUI;
            CharacterBehaviour.OnDead -= HandleOnDead;
        }

        private void HandleOnDead(CharacterBehaviour obj)
        {
            if (obj != this.myCharacterBehaviour)
                return;

            this.DestroyHead(true);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removing a delegate that is not subscribed does nothing in C#, so calling
            // Unsubscribe again here is harmless.
            Unsubscribe();
        }

        private void HandleOnSpecificTileReachedUI(SendSpecificTileToUI sendSpecificTileToUI, AbstractTile tile)
        {
            GameObject particle;
            // Reacts to tiles from any sender. A tile matches on receiverColor when isByColor is
            // set, otherwise on receiverTile's type. Each match spawns a particle removed after 5
            // seconds and hits the counter panel.
            if (this.isByColor && tile.tileColor == this.receiverColor)
            {
                particle = Instantiate(this.breakGreenTileParticlesPrefab, this.breakGreenTileParticlesSpawnPosition.position, this.myCharacterBehaviour.transform.rotation);
                particle.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
                Destroy(particle, 5.0f);
                this.uiCounterPanel.HitPanelUI();
            }
            else if (!this.isByColor && tile.tileType == this.receiverTile.tileType)
            {
                particle = Instantiate(this.breakGreenTileParticlesPrefab, this.breakGreenTileParticlesSpawnPosition.position, this.myCharacterBehaviour.transform.rotation);
                particle.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
                Destroy(particle, 5.0f);
                this.uiCounterPanel.HitPanelUI();
            }
        }
		
		protected void SpawnTentacle()
		{
			// The tentacle is parented to the shared effects pool, not to the character, and later
			// catches reuse it.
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
			// up on the static event across catches.
			DianogaTentacleBehaviour.OnTentacleEnded += HandleOnTentacleEnded;
		}
		
		private void HandleOnTentacleEnded(AbstractBaseBehaviour dianoga, DianogaTentacleBehaviour tentacle)
		{
			// The event is static and shared by every character with a tentacle, so only this
			// character's tentacle is handled.
			if(dianoga != this)
				return;

            // The new head appears at currentTile, the tile picked in DianogaCatch, and becomes
            // lastHead for the next catch or for death.
            this.SpawnHead(this.currentTile);
            SpawnSplashParticles(true, true);

            DianogaTentacleBehaviour.OnTentacleEnded -= HandleOnTentacleEnded;
			// Leaving the action state runs ExitActionState, which releases the locks taken on
			// entry.
			ChangeStateToIdle();
		}
		
		private void DianogaCatch()
		{
			// The old head is removed before the tentacle goes after the new target.
			SelectCandidateTile();
			DestroyHead(false);
            TentacleCatch(this.currentTile);
		}
		
		protected IEnumerator SpawnSplashParticlesDelayed(float delay, bool boardCamera = true)
		{
            // Without a head, the coroutine ends at once without waiting, so DianogaDeathAnims
            // destroys the character immediately.
            if (this.lastHead == null)
            {
                Debug.LogError("MAX FAUX. NO LAST HEAD");
            }
            else
            {
                this.lastHead.GetComponentInChildren<Animator>().SetTrigger("Die");
                yield return new WaitForSeconds(delay);
                SpawnSplashParticles(boardCamera);
            }
		}
		
		protected void SpawnSplashParticles(bool boardCamera = true, bool isDiying = false)
		{
			// With boardCamera set, both effects start at the tentacle's origin. The waves are
			// shifted by spawnOffSet.z and the splash by -1 on z, so tentacleInstance must exist.
			if(boardCamera)
			{
				GameObject itemwaves = Instantiate(this.wavesParticlesPrefab);
                itemwaves.transform.SetParent(this.tentacleInstance.transform);
                itemwaves.transform.localPosition = Vector3.zero;
                itemwaves.transform.localPosition = new Vector3(itemwaves.transform.localPosition.x, itemwaves.transform.localPosition.y, itemwaves.transform.localPosition.z + this.spawnOffSet.z);
				Destroy(itemwaves, 5.0f);
				
				GameObject item = Instantiate(this.splashParticlesPrefab);
                item.transform.SetParent(this.tentacleInstance.transform);
                item.transform.localPosition = Vector3.zero;
                item.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, item.transform.localPosition.z - 1.0f);
                Destroy(item, 5.0f);

                // When dying, the effects move under the effects pool, keeping their world
                // position, and are then shifted by the whole spawnOffSet, so they stop following
                // the tentacle.
                if (isDiying)
                {
                    itemwaves.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
                    itemwaves.transform.localPosition = new Vector3(itemwaves.transform.localPosition.x + this.spawnOffSet.x, itemwaves.transform.localPosition.y + this.spawnOffSet.y, itemwaves.transform.localPosition.z + this.spawnOffSet.z);
                    item.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
                    item.transform.localPosition = new Vector3(item.transform.localPosition.x + this.spawnOffSet.x, item.transform.localPosition.y + this.spawnOffSet.y, item.transform.localPosition.z - 1.0f);
                }
			}
			else
			{
                // Otherwise, the effects are placed at the last head's position plus spawnOffSet,
                // and nothing is spawned when there is no head.
                if (this.lastHead != null)
                {
                    GameObject itemwaves = Instantiate(this.wavesParticlesPrefab, this.lastHead.transform.position, this.wavesParticlesPrefab.transform.rotation);                    
                    itemwaves.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
                    itemwaves.transform.localPosition = new Vector3(itemwaves.transform.localPosition.x + this.spawnOffSet.x, itemwaves.transform.localPosition.y + this.spawnOffSet.y, itemwaves.transform.localPosition.z + this.spawnOffSet.z);
                    Destroy(itemwaves, 5.0f);

                    GameObject item = Instantiate(this.splashParticlesPrefab, this.lastHead.transform.position, this.wavesParticlesPrefab.transform.rotation);
                    item.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
                    item.transform.localPosition = new Vector3(item.transform.localPosition.x + this.spawnOffSet.x, item.transform.localPosition.y + this.spawnOffSet.y, item.transform.localPosition.z - 1.0f);
                    Destroy(item, 5.0f);
                }
			}
		}

        IEnumerator DianogaDeathAnims()
        {
            // Waits for the head's Die animation and splash before destroying the character's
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
			// Candidate lists are taken in order, and the target is a random tile from the first
			// non-empty list. For example, lists of sizes 0, 3 and 5 give one of the three tiles
			// in the second list. If every list is empty, currentTile keeps its previous value.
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

            // The turn controller is disabled and the counter panel finished, so this character
            // schedules no more actions.
            this.actionController.Disable();
            this.uiCounterPanel.FinishPanelUI();
            ChangeStateToDead();
        }

        private void DianogaCatch(AbstractTile tileToCatch)
        {
            if (tileToCatch == null)
                return;

            SpawnHead(this.currentTile);
        }

        private void DestroyHead(bool die)
        {
            // The argument is replaced, so the result depends only on CurrentLife. Above zero, the
            // head plays Exit and is destroyed after 0.5 seconds; at zero or below, it skips Exit
            // and is destroyed after 1.0 seconds.
            die = this.destroyCondition.CurrentLife <= 0;
            if (this.lastHead != null)
            {
                if(!die)
                    (this.lastHead as DianogaTile).GetComponentInChildren<Animator>().SetTrigger("Exit");
                SpawnSplashParticles(false, true);
                (this.lastHead as DianogaTile).DianogaDestroy(die ? 1.0f : 0.5f);
            }
        }

        private void SpawnHead(AbstractTile tileToCatch)
        {
            // Spawns a Dianoga-type tile at the target's board position on the active board, so
            // tileToCatch and its BoardPiece must be set.
            this.lastHead = Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(tileToCatch.BoardPiece.BoardPosition, Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileByName("Dianoga"));
        }
		
		protected override void InitActionState()
        {

        }
		
		protected override void EnterActionState(Hashtable _parameters)
        {
			// Every increment here is paired with the decrement in ExitActionState. canReduceBoard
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
			DynamicBoardController.canReduceBoard = true;
			
			IsBlockingShuffle = false;

            // Signals that the character has finished its turn, then lets the logic check
            // stability again now that the lock is released.
            myCharacterBehaviour.RaiseOnCharacterDone();

            Singleton<Match3Manager>.Instance.logic.TryCheckStableBoard();
        }
	}
}
