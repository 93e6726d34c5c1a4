/*
 * Idle flying ship whose first configuration entry, compared case-insensitively, picks either a
 * short-flight animation or a still pose that also hides the engine objects. Other values change
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory
{
    public class ShipIdleFlyingActorController : AbstractIdleActorController
    {
        public List<GameObject> engineObjects;

        public override void Configure(List<string> _configuration)
        {
            if (!CheckConfigurationValid(_configuration))
                return; // Configuration empty, do nothing
            if (_configuration[0].ToLower() == "shortflight")
            {
                myAnimator.SetBool("ShortFlight", true);
            }
            else if (_configuration[0].ToLower() == "still")
            {
                myAnimator.SetBool("Still", true);
                DisableEngine();
            }
        }

        /// <summary>
        /// Deactivates each listed engine object; nothing in this class reactivates them.
        /// </summary>
        protected void DisableEngine()
        {
            foreach (GameObject go in engineObjects)
            {
                go.SetActive(false);
            }
        }
    }
}
