/*
 * Keeps two lists of product ids in the slot's store data, purchased bundles and active products.
 * It loads them from the "store" part of a parsed save and adds ids without duplicates. Each list
 * is replaced only when its key is present in the saved data; otherwise the slot's existing list
 * stays.
 */
using System;
using System.Collections.Generic;
using SaveGame.Slots.None;
using Core.Json;
using System.Linq;
using ObnoNex.AppManager;
using Core.Json.Levels;

namespace SaveGame.Areas.None
{
    public class Store
    {
        private ObbeNia_None slot;

        public Store(ObbeNia_None slot, Dictionary<string, System.Object> jsonDict)
        {
            this.slot = slot;
            if (jsonDict == null) return;

            // A missing "store" key leaves the slot's store data untouched.
            if (jsonDict.ContainsKey("store"))
            {
                Deserialize(jsonDict["store"] as Dictionary<string, System.Object>);
            }
        }

        private void Deserialize(Dictionary<string, System.Object> store)
        {
            if (store == null)
                return;
            

            if (store.ContainsKey("bundlesProductIdsPurchased"))
            {
                // A value that is not a string array becomes an empty list rather than null.
                slot.store.bundlesProductIdsPurchased = DeserializeStringList(store["bundlesProductIdsPurchased"] as string[]);
            }

            if (store.ContainsKey("productIdsActives"))
            {
                slot.store.productIdsActives = DeserializeStringList(store["productIdsActives"] as string[]);
            }
        }

        List<string> DeserializeStringList(string[] stringArray)
        {
            if (stringArray == null)
                return new List<string>();

            return new List<string>(stringArray);
        }

        //the first time that the product with id "productId" is bought, we're saving it
        public void SaveProductIdActive(string productId)
        {
            // Contains keeps each id at most once, so saving the same id twice leaves a single
            // entry. The list must already exist here, while IsProductIdActive also accepts a null
            // list.
            if (!slot.store.productIdsActives.Contains(productId))
            {
                slot.store.productIdsActives.Add(productId);
            }
        }

        public bool IsProductIdActive(string productId)
        {
            // A null list counts as no active products.
            if (slot.store.productIdsActives == null) return false;

            for (int i = 0; i < slot.store.productIdsActives.Count; ++i)
            {
                if (slot.store.productIdsActives[i] == productId)
                    return true;
            }

            return false;
        }

        public void SaveBundleIdPurchased(string productId)
        {
            // Same single-entry rule as SaveProductIdActive, applied to purchased bundles.
            if(!slot.store.bundlesProductIdsPurchased.Contains( productId ))
            {
                slot.store.bundlesProductIdsPurchased.Add( productId );
            }
        }

        public bool IsBundleIdPurchased(string productId)
        {
            if (slot.store.bundlesProductIdsPurchased == null) return false;

            for (int i = 0; i < slot.store.bundlesProductIdsPurchased.Count; ++i)
            {
                if (slot.store.bundlesProductIdsPurchased[i] == productId)
                    return true;
            }

            return false;
        }
    }

}
