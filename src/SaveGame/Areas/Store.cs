/*
 * Holds a save slot's store records: purchased bundle product ids, active product ids, and when
 * each promotion was first shown. The constructor reads the optional "store" section of a parsed
 * JSON dictionary into the shared slot.store object, replacing each list only when its key is
 * present. After loading, the Save methods append ids without duplicates and the query methods
 * search those same lists linearly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElmeNex.Core.Utils;
using SaveGame.Slots;
using ObnoNex.AppManager;
using ObnoNex.Utils;

namespace SaveGame.Areas
{
	public class Store
	{
        ObbeNia slot;

		public Store(ObbeNia slot, Dictionary<string, object> jsonDict)
		{
            this.slot = slot;

            // A null input or a missing "store" key keeps whatever lists slot.store already holds.
            if(jsonDict == null)
            {
                return;
            }

            if(jsonDict.ContainsKey("store"))
            {
			    Deserialize(jsonDict["store"] as Dictionary<string, object>);
            }
		}

		void Deserialize(Dictionary<string, object> store)
        {
            if(store == null)
            {
                return;
            }

            if (store.ContainsKey("bundlesProductIdsPurchased"))
            {
                // The as-cast yields null for any non-array value, which DeserializeStringList
                // turns into an empty list, so a present but malformed key clears the stored ids.
                slot.store.bundlesProductIdsPurchased = DeserializeStringList(store["bundlesProductIdsPurchased"] as string[]);
            }

            if (store.ContainsKey("productIdsActives"))
            {
			    slot.store.productIdsActives = DeserializeStringList(store["productIdsActives"] as string[]);
            }

            if (store.ContainsKey("showedPromotionsInfo"))
            {
                slot.store.showedPromotionsInfo = DeserializeShowedPromotionsInfo(store["showedPromotionsInfo"] as Dictionary<string, object>[]);
            }
        }

        List<ShownPromotionInfo> DeserializeShowedPromotionsInfo(Dictionary<string, object>[] showedPromotions)
        {
            if(showedPromotions == null)
            {
                return new List<ShownPromotionInfo>();
            }

            List<ShownPromotionInfo> retorno = new List<ShownPromotionInfo>();
            foreach(Dictionary<string, object> promo in showedPromotions)
            {
                // Each promotion keeps its uid and last shown time; an entry missing the time is
                // stamped with the current time.
                var promotion = new ShownPromotionInfo(RenneZoUtils.TryGetValue<string>(promo, "uid", string.Empty), RenneZoUtils.TryGetValue<DateTime>(promo, "lastTimeShowed", UnbiasedTime.Instance.Now()));

                retorno.Add(promotion);
            }
            return retorno;
        }

        List<string> DeserializeStringList(string[] stringArray)
        {
            if(stringArray == null)
            {
                return new List<string>();
            }

            // Copies the array into a new list, so later Add calls do not write into the parsed
            // JSON array.
            return new List<string>(stringArray);
        }

        public void SaveProductIdActive(string productId)
        {
			// The Contains check keeps each product id at most once.
			if(!slot.store.productIdsActives.Contains(productId))
            {
                slot.store.productIdsActives.Add(productId);
            }
        }

        public bool IsProductIdActive(string productId)
        {
            // A null list counts as no ids being active.
            if(slot.store.productIdsActives == null)
            {
                return false;
            }

            for(int i = 0; i < slot.store.productIdsActives.Count; i++)
            {
                if(slot.store.productIdsActives[i] == productId)
                {
                    return true;
                }
            }
            return false;
        }

        public void SaveBundleIdPurchased(string productId)
        {
            if(!slot.store.bundlesProductIdsPurchased.Contains(productId))
            {
                slot.store.bundlesProductIdsPurchased.Add(productId);
            }
        }

        public bool IsBundleIdPurchased(string productId)
        {
            if(slot.store.bundlesProductIdsPurchased == null)
            {
                return false;
            }

            for(int i = 0; i < slot.store.bundlesProductIdsPurchased.Count; i++)
            {
                if(slot.store.bundlesProductIdsPurchased[i] == productId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first record whose uid equals the given id, or null when there is none or
        /// the list is null.
        /// </summary>
        public ShownPromotionInfo GetPromotionShownInfo(string productId)
        {
            if (slot.store.showedPromotionsInfo == null)
            {
                return null;
            }

            for (int i = 0; i < slot.store.showedPromotionsInfo.Count; i++)
            {
                if(slot.store.showedPromotionsInfo[i].uid == productId)
                {
                    return slot.store.showedPromotionsInfo[i];
                }
            }
            return null;
        }

        public void SavePromotionAsShown(string uid)
        {
            // Only the first showing is recorded; later calls for the same uid leave its time
            // unchanged.
            if (!slot.store.showedPromotionsInfo.Any(p => p.uid == uid))
            {
                slot.store.showedPromotionsInfo.Add(new ShownPromotionInfo(uid, UnbiasedTime.Instance.Now()));
            }
        }
	}
}
