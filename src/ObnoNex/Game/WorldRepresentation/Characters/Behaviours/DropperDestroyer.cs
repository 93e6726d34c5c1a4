/*
 * Lets a character collect drop tiles as they pass it. Each Drop-type tile created on the board
 * gets GetDrop registered as an action before it is destroyed, and GetDrop queues the tile and
 * starts the action state if the character is idle. In the action state, LogicChain checks every
 * frame which queued drops fall within xRadius in viewport x of destroyerPositionReference. For
 * each of those it finishes the pending action, spawns a collect effect and removes the drop from
 * the queue. The lose condition is locked once per queued drop and unlocked once per collected
 * drop, so it stays locked while drops are waiting. OnReyDestroy ends one action and starts
 * another at once if drops remain.
 */
using ElmeNex.Core.Utils;
using static ElmeNex.StatesMachine.FSM;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.Match3Engine.LevelControllers;
using ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory;
using ObnoNex.Game.WorldRepresentation.Layout;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Characters.Behaviours
{
    public class DropperDestroyer : AbstractBaseBehaviour
    {
        public ReyDropperAnimController animController;
        public GameObject collectPrefab;

        public float xRadius;

        public Transform destroyerPositionReference;

        /// <summary>
        /// Accessed through CurrentTilesToDestroy, which creates the list on first use.
        /// </summary>
        protected List<DropTile> currentTilesToDestroy;
        public List<DropTile> CurrentTilesToDestroy
        {
            get
            {
                if (currentTilesToDestroy == null)
                {
                    currentTilesToDestroy = new List<DropTile>();
                }
                return currentTilesToDestroy;
            }
        }

        private BaseLayout layout;
        public BaseLayout Layout
        {
            get
            {
                if(layout == null)
                {
                    // Found once and cached; if the cached layout is destroyed, Unity's null check
                    // makes this search again.
                    layout = FindObjectOfType<BaseLayout>();
                }
                return layout;
            }
        }

        private void Reset()
        {
            animController = GetComponent<ReyDropperAnimController>();
        }

        #region Initialization
        public override void InitComponent(Core.Json.Levels.CharactersSerializer.AbstractCharacterSerializer jsonData, int boardNumber)
        {
            base.InitComponent(jsonData, boardNumber);

            // Paired with the removals in OnDestroy, since both events are static.
            Match3TurnDirector.OnTileCreated += Match3TurnDirector_OnTileCreated;
            Match3Logic.OnWinGame += HandleOnWinGame;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Match3TurnDirector.OnTileCreated -= Match3TurnDirector_OnTileCreated;
            Match3Logic.OnWinGame -= HandleOnWinGame;
        }

        private void Match3TurnDirector_OnTileCreated(AbstractTile obj)
        {
            // Only tiles whose type matches the Drop entry of the tile type asset are hooked.
            if (obj.tileType == Singleton<DordaTo>.Instance.tileTypeAsset.GetTileByName("Drop"))
            {
                (obj as DropTile).AddActionBeforeDestroy(GetDrop);
            }
        }

        void HandleOnWinGame()
        {
            animController.ReyDoWin();
        }

        public bool GetDrop(AbstractTile drop)
        {
            AskForDestruction(drop as DropTile);
            return false;
        }

        public override void UpdateFromJson(Core.Json.Levels.CharactersSerializer.AbstractCharacterSerializer jsonData, int boardNumber)
        {
            base.UpdateFromJson(jsonData, boardNumber);
        }
        #endregion Initialization

        #region Actions
        protected override void SeekTarget(List<List<AbstractTile>> candidates)
        {
            //Nothing to do because tile to destroy is not going to be picked by RoyDroper, it's going to be defined by EnemyBehaviour
        }

        protected override void DoAction()
        {
            ChangeStateToAction();
            //Nothing to do, the tiles to destroy are not checked in EnemyBehaviour but in DropTileBehaviour.
            //This is because more than one DropTile can be Destroy at the same time in DoBoardTurn, and we want that the ReyDropper ONLY destroys the tiles on the same turn and not the ones received in all the following turns until the DoAction.
        }

        protected override void InitActionState()
        {
            //Nothing to do in the action state
        }

        protected override void EnterActionState(Hashtable _parameters)
        {
            Singleton<Match3Manager>.Instance.hintsController.StopHintTiles(this);

            StartCoroutine(LogicChain());
        }

        protected override void UpdateActionState()
        {
        }

        protected override void ExitActionState(FSMState _nextState)
        {
            myCharacterBehaviour.RaiseOnCharacterDone();
        }
        #endregion ACTIONS

        public void AskForDestruction(DropTile _tile)
        {
            // One lock per queued drop; LogicChain releases one lock for each drop it collects.
            Singleton<Match3Manager>.Instance.LoseCondition.Lock(this);

            CurrentTilesToDestroy.Add(_tile);

            // A drop that arrives during an action is only added to the list; the running
            // LogicChain picks it up on a later frame.
            if (fsm.GetCurrentState() == idleState)
            {
                ChangeStateToAction();
            }
        }

        protected IEnumerator LogicChain()
        {
            animController.DoActionDestroy();

            // Queued drops may have been destroyed in the meantime; Unity's null check removes
            // them before the loop.
            CleanNullsInTilesList();

            // Runs one pass per frame until something moves the FSM out of the action state, such
            // as OnReyDestroy.
            while (fsm.GetCurrentState() == actionState)
            {
                List<DropTile> closeTiles = GetAllTilesClose();
                // Iterates the separate closeTiles list, which is what allows each drop to be
                // removed from CurrentTilesToDestroy inside the loop.
                foreach (DropTile drop in closeTiles)
                {
                    drop.SetPendingAction(true);
                    GameObject particles = Instantiate(collectPrefab) as GameObject;
                    particles.transform.position = drop.transform.position;
                    drop.FinishOneActionBeforeDestroy();
                    drop.SetPendingAction(false);
                    Singleton<Match3Manager>.Instance.LoseCondition.Unlock(this);

                    SendSpecificTileToUI.AddTileToExcludeListSendToUI(drop);

                    CurrentTilesToDestroy.Remove(drop);
                }
                yield return null;
            }
        }

        protected void CleanNullsInTilesList()
        {
            CurrentTilesToDestroy.RemoveAll((DropTile tile) => tile == null);
        }

        protected List<DropTile> GetAllTilesClose()
        {
            List<DropTile> closeTiles = new List<DropTile>();
            Vector3 myScreenPos = Layout.firstPlaneCamera.WorldToViewportPoint(destroyerPositionReference.position);
            Vector3 tileScreenPos = Vector3.one * -1000.0f;
            foreach (DropTile tile in CurrentTilesToDestroy)
            {
                if (tile == null)
                {
                    Debug.Log("[DROPPER DESTROYER] FOUND DROP NULL");
                    continue;
                }
                else 
                {
                    // The destroyer's position uses the layout's firstPlaneCamera and the tile's
                    // uses the game's orthographic camera, each converted to its own 0–1 viewport
                    // space.
                    tileScreenPos = Singleton<SWGame>.Instance.ortographicCamera.WorldToViewportPoint(tile.transform.position);
                    // Only x is tested, and only against the right bound: with the destroyer at
                    // 0.2 and xRadius 0.1, any drop left of 0.3 counts, however far left it is.
                    if (myScreenPos.x + xRadius > tileScreenPos.x)
                    {
                        closeTiles.Add(tile);
                    }
                }
            }
            return closeTiles;
        }

        public void OnReyDestroy()
        {
            ChangeStateToIdle();

            // Entering the action state again runs EnterActionState, which starts a new LogicChain
            // for the remaining drops.
            if (CurrentTilesToDestroy.Count > 0)
            {
                ChangeStateToAction();
            }
        }
    }
}
