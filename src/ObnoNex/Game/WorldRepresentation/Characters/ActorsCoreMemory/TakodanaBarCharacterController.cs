/*
 * Plays reaction animations on a bar character when connection tiles are created, destroyed,
 * connected or collected. Four inspector flags choose which events InitComponent subscribes to and
 * OnDestroy unsubscribes from, and each handler fires its own trigger. All four handlers share one
 * cooldown, so any reaction blocks every other one for reactionWaitTime seconds of level time.
 */
using System.Collections.Generic;
using UnityEngine;

using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles;
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Controllers;

using static ObnoNex.Game.WorldRepresentation.Tutorial.TypeActor;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory
{
    public class TakodanaBarCharacterController : AbstractIdleActorController
    {
        /// <summary>
        /// Not read by the handlers, which are selected by the boolean flags instead.
        /// </summary>
        public enum Reaction
        {
            OnCreate, OnDestroy
        }

        [SerializeField] protected bool reactToOnCreate = false;
        [SerializeField] protected bool reactToOnDestroy = false;
        [SerializeField] protected bool reactToOnConnected = false;
        [SerializeField] protected bool reactToOnCollected = false;

        [SerializeField] protected string triggerOnCreate;
        [SerializeField] protected string triggerOnDestroy;
        [SerializeField] protected string triggerOnConnected;
        [SerializeField] protected string triggerOnCollected;


        /// <summary>
        /// Level time of the last reaction. Starting at zero means nothing fires until
        /// reactionWaitTime seconds into the level.
        /// </summary>
        private float timeSinceLastReaction = 0f;
        [SerializeField] protected float reactionWaitTime = 2f;

        private SWConnectionSpawner connectionSpawner;

        protected override void InitComponent()
        {
            base.InitComponent();
            timeSinceLastReaction = 0f;
            // A spawner must be found when reactToOnConnected or reactToOnCollected is set,
            // because those subscriptions and unsubscriptions both go through it.
            connectionSpawner = FindObjectOfType<SWConnectionSpawner>();
            if (reactToOnCreate)
                SWConnectionTile.OnCreated += HandleOnCreated;
            if (reactToOnDestroy)
                SWConnectionTile.OnDestroyed += HandleOnDestroyed;
            if (reactToOnConnected)
                connectionSpawner.OnTilesConnected += HandleOnConnected;
            if (reactToOnCollected)
                connectionSpawner.OnTilesCollected += HandleOnCollected;
        }

        /// <summary>
        /// The flags decide which handlers to remove, so they must not change between InitComponent
        /// and OnDestroy.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (reactToOnCreate)
                SWConnectionTile.OnCreated -= HandleOnCreated;
            if (reactToOnDestroy)
                SWConnectionTile.OnDestroyed -= HandleOnDestroyed;
            if (reactToOnConnected)
                connectionSpawner.OnTilesConnected -= HandleOnConnected;
            if (reactToOnCollected)
                connectionSpawner.OnTilesCollected -= HandleOnCollected;
        }

        protected void HandleOnCreated(SWConnectionTile tile)
        {
            // The comparison is strict. With a 2-second wait and the last reaction at 5.0, the
            // next one needs timeSinceLevelLoad above 7.0; events in between are dropped, not
            // queued.
            if (timeSinceLastReaction + reactionWaitTime < Time.timeSinceLevelLoad)
            {
                myAnimator.SetTrigger(triggerOnCreate);
                timeSinceLastReaction = Time.timeSinceLevelLoad;
            }
        }

        protected void HandleOnDestroyed(SWConnectionTile tile)
        {
            if (timeSinceLastReaction + reactionWaitTime < Time.timeSinceLevelLoad)
            {
                myAnimator.SetTrigger(triggerOnDestroy);
                timeSinceLastReaction = Time.timeSinceLevelLoad;
            }
        }

        protected void HandleOnConnected(List<SWConnectionTile> tiles)
        {
            if (timeSinceLastReaction + reactionWaitTime < Time.timeSinceLevelLoad)
            {
                myAnimator.SetTrigger(triggerOnConnected);
                timeSinceLastReaction = Time.timeSinceLevelLoad;
            }
        }

        protected void HandleOnCollected()
        {
            if (timeSinceLastReaction + reactionWaitTime < Time.timeSinceLevelLoad)
            {
                myAnimator.SetTrigger(triggerOnCollected);
                timeSinceLastReaction = Time.timeSinceLevelLoad;
            }
        }

    }
}
