/*
 * Counts destroyed tiles of a target type or color toward a character's kill goal and requests the
 * character's death once the goal is met. Enabling and disabling follow CharacterBehaviour's
 * static events, filtered to this component's own character. While enabled and not immortal, every
 * destroyed tile on the board goes through the turn director's destroy-turn lock into
 * TileDestroyed. TileDestroyed adds the tile's value to tilePair.current and checks the goal
 * before any counter update. With waitForAnimation set, the counter update for a tile waits until
 * SendSpecificTileToUI reports that same tile reached the UI. Matched tiles are collected in
 * groups, so the counter moves once per completed match rather than once per tile.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using ObnoNex.Game.WorldRepresentation.Characters.Conditions.Abstract;
using ObnoNex.UI;
using ObnoNex.Game.Match3Engine.LevelControllers;
using ElmeNex;
using ElmeNex.Core.Utils;

namespace ObnoNex.Game.WorldRepresentation.Characters.Conditions
{
    public class CharacterDestroyTilesCondition : CharacterDeathCondition
    {
        /// <summary>
        /// Raised with tilePair after each counter update, whether that update was immediate or
        /// delayed.
        /// </summary>
        public static event System.Action<DestroyTilesPair> OnConditionTilesDestroyed;

        /// <summary>
        /// Unity does not serialize this auto-property, so Reset, called from Awake, is what fills
        /// it from the sibling CharacterBehaviour.
        /// </summary>
        public CharacterBehaviour characterBehaviour { get; set; }
        /// <summary>
        /// WaterSplashBehaviour.UpdateFromJson assigns this when the character is not immortal.
        /// </summary>
        public DestroyTilesPair tilePair;

        /// <summary>
        /// When true, counter updates wait for the tile to reach the UI. Enable and Disable both
        /// read this flag to add or remove the UI subscription.
        /// </summary>
        public bool waitForAnimation = false;
        /// <summary>
        /// When true, Enable never subscribes to tile destruction, so no tile is counted.
        /// WaterSplashBehaviour sets it from the JSON isInmortal flag.
        /// </summary>
        public bool inmortal = false;

        /// <summary>
        /// Set true in Awake. TileDestroyed ignores every tile while this is false.
        /// </summary>
        public bool isOperative { get; set; }

        /// <summary>
        /// Each entry is one tile's matchedWithTiles list, stored by reference and kept until all
        /// of its tiles have been counted.
        /// </summary>
        List<List<AbstractTile>> matchesList;
        /// <summary>
        /// Matched tiles counted so far that are waiting for the rest of their match group.
        /// </summary>
        List<AbstractTile> tilesMatchedList;
        /// <summary>
        /// One entry per tile whose counter update is waiting for that tile to reach the UI.
        /// </summary>
        List<WaitingTile> waitingTiles;

        /// <summary>
        /// Tiles still needed. For example, number 20 and current 5 give 15. Because TileValue can
        /// exceed 1, this can go negative: number 10, current 9, then a value-2 tile gives -1.
        /// </summary>
        public int CurrentLife { get { return tilePair.number - tilePair.current; } }
        /// <summary>
        /// Gives the fraction destroyed, not the fraction left. With number 0 the float division
        /// returns Infinity or NaN instead of throwing.
        /// </summary>
        public float CurrentLifePercentage { get { return ((float)tilePair.current / (float)tilePair.number); } }

        void Reset()
        {
            if (characterBehaviour == null)
                characterBehaviour = GetComponent<CharacterBehaviour>();
        }

        /// <summary>
        /// The enable and disable subscriptions are made here, before any board change, so the
        /// first UpdateState call reaches this component.
        /// </summary>
        protected void Awake()
        {
            Reset();

            isOperative = true;

            matchesList = new List<List<AbstractTile>>();
            tilesMatchedList = new List<AbstractTile>();
            waitingTiles = new List<WaitingTile>();
   
            CharacterBehaviour.OnEnable += HandleOnEnable;
            CharacterBehaviour.OnDisable += HandleOnDisable;
        }

        void HandleOnDisable(CharacterBehaviour obj)
        {
            if (obj != characterBehaviour)
                return;

            Disable();
        }

        void HandleOnEnable(CharacterBehaviour obj)
        {
            if (obj != characterBehaviour)
                return;

            Enable();
        }

        /// <summary>
        /// Calls Disable as well, which drops the tile and UI subscriptions and stops any pending
        /// delayed updates.
        /// </summary>
        protected void OnDestroy()
        {
            CharacterBehaviour.OnEnable -= HandleOnEnable;
            CharacterBehaviour.OnDisable -= HandleOnDisable;

            Disable();
        }

        protected void Enable()
        {
            if (inmortal == false)
                Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;

            if (waitForAnimation)
            {
                SendSpecificTileToUI.OnSpecificTileReachedUI += HandleOnSpecificTileReachedUI;
            }
        }

        protected void Disable()
        {
            if (inmortal == false)
                Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;

            if (waitForAnimation)
            {
                SendSpecificTileToUI.OnSpecificTileReachedUI -= HandleOnSpecificTileReachedUI;
            }

            // Stops pending DelayedCheckAndUpdate coroutines, so their counter updates never run.
            StopAllCoroutines();
        }

        void HandleOnAnyTileDestroyed(AbstractTile tile)
        {
            // The tile is counted inside the callback given to LockDestroyTurn, so when counting
            // happens is up to the turn director.
            Singleton<Match3Manager>.Instance.match3TurnDirector.LockDestroyTurn(this, Match3TurnDirector.TurnStates.Basic, 0, () =>
            {
                TileDestroyed(tile);
            });         
        }

        /// <summary>
        /// Releases waiting entries that hold this exact tile, but only when the tile matches the
        /// target color or type. The paused coroutine sees the cleared flag on its next frame.
        /// </summary>
        void HandleOnSpecificTileReachedUI(SendSpecificTileToUI sendSpecificTileToUI, AbstractTile tile)
        {
            if (tilePair.isByColor)
            {
                if (tilePair.tileColor == tile.tileColor)
                {
                    foreach (WaitingTile wTile in waitingTiles)
                    {
                        if (wTile.tile == tile)
                        {
                            wTile.isWaiting = false;
                        }
                    }
                }
            }
            else
            {
                if (tilePair.tileType == tile.tileType)
                {
                    foreach (WaitingTile wTile in waitingTiles)
                    {
                        if (wTile.tile == tile)
                        {
                            wTile.isWaiting = false;
                        }
                    }
                }
            }
        }

		void TileDestroyed(AbstractTile tile)
		{
		    if (!isOperative)
		        return;

		    // A pair targets either a tile type or a tile color, depending on isByColor, never
		    // both.
		    if ((tilePair.isByColor == false && tilePair.tileType == tile.tileType) ||
                tilePair.isByColor && tilePair.tileColor == tile.tileColor)
		    {
		        // Adds TileValue rather than 1, so one tile can count for several.
		        tilePair.current += tile.TileValue;
		        // The goal is checked before the counter update, so the death request is raised
		        // even while the counter update waits for the UI.
		        CheckConditionAccomplished();

		        if (!waitForAnimation)
		            UpdateDestroyTileCondition(tile);

		        else
		            StartCoroutine(DelayedCheckAndUpdate(tile));
            }
		}

        /// <summary>
        /// Polls once per frame until HandleOnSpecificTileReachedUI clears the flag, then removes
        /// the entry and performs the normal update.
        /// </summary>
        private IEnumerator DelayedCheckAndUpdate(AbstractTile tile)
        {
            WaitingTile waitTile = new WaitingTile(tile, true);
            waitingTiles.Add(waitTile);
            while (waitTile.isWaiting)
            {
                yield return null;
            }
            waitingTiles.Remove(waitTile);
            UpdateDestroyTileCondition(tile);
        }

        /// <summary>
        /// Example: a three-tile match A, B, C. Counting A stores the group [A, B, C], but B and C
        /// are missing, so nothing is sent. Once C is counted, every member is present, so one
        /// update goes out and the three tiles and their group are removed.
        /// </summary>
        private void UpdateDestroyTileCondition(AbstractTile tile)
        {
            if (tile.IsMatched)
            {
                List<AbstractTile> listToRemove = new List<AbstractTile>();
                bool removed = false;
                tilesMatchedList.Add(tile);

                // List.Contains compares lists by reference, so each distinct matchedWithTiles
                // list is stored once.
                if (!matchesList.Contains(tile.matchedWithTiles))
                {
                    matchesList.Add(tile.matchedWithTiles);
                }

                foreach (List<AbstractTile> list in matchesList)
                {                 
                    // Starts false, so an empty group never counts as complete.
                    bool allInside = false;
                    foreach(AbstractTile t in list)
                    {
                        if (tilesMatchedList.Contains(t))
                            allInside = true;
                        else
                        {
                            allInside = false;                            
                            break;
                        }
                    }
                    if (allInside)
                    {
                        characterBehaviour.UpdateTileCounter(CurrentLife, false,1);
                        // If more than one group completes in the same pass, only the last one is
                        // recorded for removal.
                        listToRemove = list;
                        removed = true;
                    }
                }
                if (removed)
                {
                    foreach(AbstractTile t in listToRemove)
                    {
                        if (tilesMatchedList.Contains(t))
                            tilesMatchedList.Remove(t);                        
                    }
                    matchesList.Remove(listToRemove);
                }          
            }
            else
            {
                // A tile that is not part of a match updates the counter by itself.
                characterBehaviour.UpdateTileCounter(CurrentLife, false,1);
            }


            if (OnConditionTilesDestroyed != null)
                OnConditionTilesDestroyed(tilePair);
        }

        private void CheckConditionAccomplished()
        {
            // Uses >= so that a count pushed past the goal by a high TileValue still triggers.
            bool accomplised = (tilePair.current >= tilePair.number);
            if (accomplised)
            {
                TriggerOnCharacterDeathNeeded();
                // Stops counting right away once death is requested. A later Disable removes the
                // handler again, which has no effect for a handler that is no longer attached.
                Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
            }
        }
    }
}
