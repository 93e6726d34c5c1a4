/*
 * Old-format store state: active product ids and purchased bundle product ids, both created empty.
 */
using System.Collections.Generic;
using System;

namespace SaveGame.Slots.None {
    [System.Serializable]
    public class StoreSlot {
        public List<string> productIdsActives;
        public List<string> bundlesProductIdsPurchased;

        public StoreSlot()
        {
        	bundlesProductIdsPurchased = new List<string>();
        	productIdsActives = new List<string>();
        }
    }
}
