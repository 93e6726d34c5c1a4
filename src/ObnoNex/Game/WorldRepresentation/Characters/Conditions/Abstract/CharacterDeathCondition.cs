/*
 * Serves as the base for character death conditions. TriggerOnCharacterDeathNeeded raises a static
 * event carrying this component's GameObject to any listener.
 */
using UnityEngine;
using System;

namespace ObnoNex.Game.WorldRepresentation.Characters.Conditions.Abstract
{
    public class CharacterDeathCondition : MonoBehaviour
    {
        public static event System.Action<GameObject> OnCharacterDeathNeeded;

        public void TriggerOnCharacterDeathNeeded()
        {
            if (OnCharacterDeathNeeded != null)
                OnCharacterDeathNeeded(gameObject);
        }
    }
}
