/*
 * Wraps the memory card's power-up, consumable and key storage and the configuration's item lists.
 * Power-up methods that read or change an existing key call Error when it is missing, which throws
 * ArgumentException; SetPowerUp and ActivatePowerUpInfiniteMode create a missing entry instead. A
 * separate in-memory set marks power-ups in infinite mode, which CanUsePowerUp treats as usable at
 * zero quantity; it is emptied on every scene load through the sceneLoaded subscription made in
 * Awake. GetBox and GetHardCoinsValueForAnItem scan configuration lists by name.
 */
using ObnoNex.AppManager;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using UnityEngine.SceneManagement;

namespace ObnoNex.ItemSystem
{
    public class ItemController : MonoBehaviour
    {
        /// <summary>
        /// Basic Items to avoid harcoded value in Item Manager
        /// </summary>
        public enum BasicItemsEnum
        {
            Gems,
            Lives,
            DroidPowerUp
        }

        #region POWER UP

        /// <summary>
        /// Held only in memory, so infinite mode lasts at most until the next scene load.
        /// </summary>
        private HashSet<string> powerUpKeysInfiniteMode = new HashSet<string>();

        private void Awake()
        {
            SceneManager.sceneLoaded += HandleSceneLoaded;
        }

        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= HandleSceneLoaded;
        }

        public void InitComponent()
        { }

        private void Error(string sender)
        {
            // Always throws, so a caller never reaches the lines after its Error call.
            throw new ArgumentException("ItemController error: " + sender);
        }

        /// <summary>
        /// Does powerup name exists
        /// </summary>
        public bool ExistsPowerUp(string name)
        {
            return (DordaTo.Instance.memoryCard.items.powerUps.ExistsPowerUp(name));
        }

        /// <summary>
        /// Create new powerup
        /// </summary>        
        public bool NewPowerUp(string name, int quantity)
        {
            // Add Powerup to (PowerUps / MemoryCard)
            if (DordaTo.Instance.memoryCard.items.powerUps.AddPowerUp(name) == true)
            {
                // Add Quantity
                DordaTo.Instance.memoryCard.items.powerUps.IncrementPowerUp(name, quantity);
                return true;
            }
            // When AddPowerUp returns false nothing is incremented.
            return false;
        }

        /// <summary>
        /// Can use powerup (because it has uses left or its infinite)
        /// </summary>        
        public bool CanUsePowerUp(string key)
        {
            if (!ExistsPowerUp(key))
            {
                Error(key + "doesn't exist");
            }

            // Infinite mode overrides quantity: a key with 0 uses in infinite mode still returns
            // true.
            return GetPowerUp(key).quantity > 0 || IsInInfiniteMode(key)
                ? true
                : false;
        }

        /// <summary>
        /// Get number of times powerup can be used
        /// </summary>        
        public int GetPowerUpUsesLeft(string key)
        {
            if (!ExistsPowerUp(key))
            {
                Error(key + "doesn't exist");
            }

            // Reports the stored quantity only, so this can be 0 while CanUsePowerUp returns true.
            return GetPowerUp(key).quantity;
        }

        /// <summary>
        /// Add Uses to Powerup
        /// </summary>        
        public void IncrementUsesOfPowerUp(string key, int quantity)
        {
            if (!ExistsPowerUp(key))
            {
                Error(key + "doesn't exist");
            }

            DordaTo.Instance.memoryCard.items.powerUps.IncrementPowerUp(key, quantity);
        }

        /// <summary>
        /// Reduce uses of PowerUp by 1
        /// </summary>      
        public void ReduceUsesOfPowerUp(string key)
        {
            if (!ExistsPowerUp(key))
            {
                Error(key + "doesn't exist");
            }

            // Infinite mode is not consulted, so the stored count still drops for an infinite
            // power-up.
            DordaTo.Instance.memoryCard.items.powerUps.DecrementPowerUp(key, 1);
        }
               

        /// <summary>
        /// Activate PowerUp's Infinite mode
        /// </summary>        
        public void ActivatePowerUpInfiniteMode(string key)
        {
            // The entry is created so later existence checks pass, and the game is saved only in
            // that case; the infinite flag itself is never saved.
            if (!DordaTo.Instance.memoryCard.items.powerUps.ExistsPowerUp(key))
            {
                DordaTo.Instance.memoryCard.items.powerUps.AddPowerUp(key);
                DordaTo.Instance.SaveGame();
            }

            // Adding a key already in the set changes nothing.
            powerUpKeysInfiniteMode.Add(key);
        }
        /// <summary>
        /// Deactivate PowerUp's Infinite mode
        /// </summary> 
        public void DeactivatePowerUpInfiniteMode(string key)
        {
            if (powerUpKeysInfiniteMode.Contains(key))
            {
                powerUpKeysInfiniteMode.Remove(key);
            }
        }

        public bool IsInInfiniteMode(string key)
        {
            return powerUpKeysInfiniteMode.Contains(key);
        }


        /// <summary>
        /// Sets Uses of the PowerUp
        /// </summary>        
        public void SetPowerUp(string key, int quantity)
        {
            // if PowerUp doesn't exist. Add to Collection
            if (!DordaTo.Instance.memoryCard.items.powerUps.ExistsPowerUp(key))
            {
                // Creating the entry first lets SetPowerUp find it; nothing is saved here.
                DordaTo.Instance.memoryCard.items.powerUps.AddPowerUp(key);
            }

            // Set new Quantity
            DordaTo.Instance.memoryCard.items.powerUps.SetPowerUp(key, quantity);
        }

        /// <summary>
        /// Get Powerup data (uses,name)
        /// </summary>      
        private PowerUp GetPowerUp(string name)
        {
            return DordaTo.Instance.memoryCard.items.powerUps.GetPowerUp(name);
        }

        /// <summary>
        /// Get all Power UPs
        /// </summary>        
        public string[] GetAllPowerUpsNames()
        {
            // Names come from configuration rather than the memory card, so the list does not
            // depend on what the player owns.
            List<String> powerUpKeys = new List<string>();

            foreach (var item in DordaTo.Instance.configuration.items.PowerUps)
            {
                powerUpKeys.Add(item.name);
            }

            return powerUpKeys.ToArray();
        }
               

        /// <summary>
        /// Add Consumible
        /// </summary>
        public void AddConsumible(string key, int value)
        {
            DordaTo.Instance.memoryCard.items.AddConsumible(key, value);
        }

        /// <summary>
        /// Remove Consumible
        /// </summary>
        public void RemoveConsumible(string key, int value)
        {
            DordaTo.Instance.memoryCard.items.RemoveConsumible(key, value);
        }

        /// <summary>
        /// Get Quantity of Consumible
        /// </summary>
        public int GetConsumibleQuantiy(string key)
        {
            return DordaTo.Instance.memoryCard.items.GetConsumibleQuantity(key);
        }

        /// <summary>
        /// Get Quantity of Keys
        /// </summary>
        public int GetKeys(string chapter)
        {
            return DordaTo.Instance.memoryCard.items.GetKey(chapter);
        }

        /// <summary>
        /// Add Key by chapter
        /// </summary>
        public void AddKey(string chapter)
        {
            // Passes the current count plus one, so the memory card's AddKey sets the value; e.g.
            // 2 keys become 3.
            int numberToAdd = GetKeys(chapter);
            DordaTo.Instance.memoryCard.items.AddKey(chapter, numberToAdd + 1);
        }

        public void ClearKeys(string chapter)
        {
            int numberToAdd = GetKeys(chapter);
            // Passing 0 sets the chapter's key count to zero.
            DordaTo.Instance.memoryCard.items.AddKey(chapter, 0);
        }


        #endregion POWER UP

        private void HandleSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Every scene load drops all infinite-mode flags.
            powerUpKeysInfiniteMode.Clear();
        }

        public Core.Json.BoxesJson GetBox(string name)
        {
            // Returns the first box with a matching name, or null when none match.
            for (int i = 0, count = DordaTo.Instance.configuration.items.Boxes.Count; i < count; i++) {
                if (DordaTo.Instance.configuration.items.Boxes[i].name == name)
                {
                    return DordaTo.Instance.configuration.items.Boxes[i];
                }            
            }
            return null;
        }
        public int GetHardCoinsValueForAnItem(string name)
        {
            for (int i = 0, count = DordaTo.Instance.configuration.items.ItemRewards.Count; i < count; i++)
            {
                if (DordaTo.Instance.configuration.items.ItemRewards[i].name == name)
                {
                    return DordaTo.Instance.configuration.items.ItemRewards[i].valueInHardCoins;
                }
            }
            // An unknown name yields 0 rather than an error.
            return 0;
        }
    }
}
