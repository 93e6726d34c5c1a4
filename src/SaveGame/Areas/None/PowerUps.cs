/*
 * Tracks named power-up quantities in slot.items.powerUps. They are loaded from the "powerUps"
 * array of the items section, added with zero quantity on demand, changed through increment and
 * decrement, and read back as PowerUp copies. Lookups scan the list and take the first entry with
 * an equal name.
 */
using System;
using System.Collections.Generic;
using ObnoNex.ItemSystem;
using SaveGame.Slots.None;


namespace SaveGame.Areas.None
{
    public class PowerUps
    {   
        private ObbeNia_None slot;

        public PowerUps(ObbeNia_None slot, Dictionary<string, object> jsonDict)
        {
            this.slot = slot;

            if (jsonDict == null)
                return;

            // The dictionary passed in is the items section, so the "powerUps" key must exist
            // there. A value of the wrong type becomes null, and nothing is loaded.
            Deserialize (jsonDict ["powerUps"] as Dictionary<string,object>[]);            
        }   
        
        private void Error(string sender)
        {
            throw new ArgumentException(sender + ": PowerUps is not ready");
        }        

        private void Deserialize (Dictionary<string, object>[] powerUps)
        {
            if (powerUps == null) {
                return;
            }
            PowerUpsSlot slotPowerUp;
            foreach (Dictionary<string, object> item in powerUps) {
                slotPowerUp = new PowerUpsSlot ((string)item ["name"], (int)item ["quantity"]);
                // Appends to whatever the list already holds without merging duplicates.
                slot.items.powerUps.Add (slotPowerUp);

            }
        }

        private static void ErrorMessage (string key)
        {
            throw new ArgumentNullException ("The power up doesn't exist! " + key);
        }

        public bool ExistsPowerUp (string name)
        {
            for (int i = 0; i < slot.items.powerUps.Count; i++) {
                if (slot.items.powerUps [i].name == name) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Add a new power to the list
        /// </summary>
        /// <returns><c>true</c>, if power up was added, <c>false</c> otherwise.</returns>
        /// <param name="name">Name.</param>
        public bool AddPowerUp (string name)
        {
            // New entries start at quantity 0. For a name already present the method returns false
            // and leaves that entry's quantity unchanged.
            if (!ExistPowerUp (name)) {
                slot.items.powerUps.Add (new PowerUpsSlot (name, 0));
                return true;
            }
            return false;
        }

        public bool ExistPowerUp (string name)
        {
            for (int i = 0; i < slot.items.powerUps.Count; i++) {
                if (slot.items.powerUps [i].name == name) {
                    return true;
                }
            }
            return false;
        }
        
        public void IncrementPowerUp(string key, int ammount)
        {
            // ErrorMessage always throws, so the increment below only runs for a name in the list.
            // A negative amount lowers the quantity.
            if (!ExistsPowerUp (key)) {
                ErrorMessage (key);
            }            
            GetPowerUpSlot (key).quantity += ammount;
        }

        public void DecrementPowerUp (string key, int ammount)
        {
            if (!ExistsPowerUp (key)) {
                ErrorMessage(key);
            }
            // There is no lower bound: decrementing by more than the stored quantity leaves a
            // negative value, so 2 minus 5 gives -3.
            GetPowerUpSlot (key).quantity -= ammount;
        }

        /// <summary>
        /// Copies name and quantity into a new PowerUp, so changing the result does not change the
        /// slot. The name must be in the list, because a null result from GetPowerUpSlot makes
        /// reading tmp.name throw NullReferenceException.
        /// </summary>
        public PowerUp GetPowerUp (string name)
        {
            PowerUp powerUp;
            powerUp = new PowerUp ();
            PowerUpsSlot tmp = GetPowerUpSlot (name);
            powerUp.name = tmp.name;
            powerUp.quantity = tmp.quantity;

            return  powerUp;
        }

        public List<PowerUp> GetAllPowerUps ()
        {
            List<PowerUp> powerUps = new List<PowerUp> ();
            PowerUpsSlot item;
            PowerUp tmp;
            for (int i = 0; i < slot.items.powerUps.Count; i++) {
                item = slot.items.powerUps [i];
                // Null entries in the list are skipped, so the result can be shorter than the
                // slot's list.
                if (item == null) {
                    continue;
                }

                tmp = new PowerUp ();
                tmp.name = item.name;
                tmp.quantity = item.quantity;
                powerUps.Add (tmp);
            }

            return powerUps;
        }

        private PowerUpsSlot GetPowerUpSlot (string name)
        {
            for (int i = 0; i < slot.items.powerUps.Count; i++) {
                if (slot.items.powerUps [i].name == name) {
                    return slot.items.powerUps [i];
                }
            }
            return null;
        }
    }       
}
