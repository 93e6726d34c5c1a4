using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory
{
    /// <summary>
    /// Places a background actor in the layout: on Start (once everyone listening has subscribed in
    /// Awake) it instantiates actorPrefab under itself, hands actorConfiguration to the actor's
    /// controller, sets Loaded and raises OnLoadedActor and OnLoadedActorStatic.
    /// </summary>
    public class ActorLoader : MonoBehaviour
    {
        public event Action<GameObject> OnLoadedActor;
        public static event Action<GameObject, ActorLoader> OnLoadedActorStatic;

        [Header("Actor")]
        public GameObject actorPrefab;
        public List<string> actorConfiguration = new List<string>();

        public bool Loaded { get; private set; }

        void Start()
        {
            LoadActor();
        }

        void LoadActor()
        {
            if (actorPrefab == null)
            {
                Debug.LogError("[ActorLoader] No actor to load in " + name);
                return;
            }

            GameObject actor = Instantiate(actorPrefab, transform);
            actor.transform.localPosition = Vector3.zero;
            actor.transform.localRotation = Quaternion.identity;

            AbstractIdleActorController controller = actor.GetComponent<AbstractIdleActorController>();
            if (controller != null)
            {
                controller.Configure(actorConfiguration);
            }

            // Loaded is set first: listeners check that every loader of theirs is done.
            Loaded = true;

            if (OnLoadedActor != null)
                OnLoadedActor(actor);
            if (OnLoadedActorStatic != null)
                OnLoadedActorStatic(actor, this);
        }
    }
}
