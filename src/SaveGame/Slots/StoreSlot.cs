/*
 * Current-format store state: active product ids, purchased bundle ids and, unlike the old format,
 * a record of each shown promotion with its last show time. All three lists start empty.
 */
using System.Collections.Generic;
using System;

namespace SaveGame.Slots {
    [System.Serializable]
    public class StoreSlot {
        public List<string> productIdsActives;
        public List<string> bundlesProductIdsPurchased;
        public List<ShownPromotionInfo> showedPromotionsInfo;

        public StoreSlot()
        {
        	bundlesProductIdsPurchased = new List<string>();
        	productIdsActives = new List<string>();
            showedPromotionsInfo = new List<ShownPromotionInfo>();
        }
    }

    [System.Serializable]
    public class ShownPromotionInfo {
       public string uid;
       public DateTime lastTimeShowed;

       /// <summary>
       /// This is the only constructor, so every instance needs both the uid and the time.
       /// </summary>
       public ShownPromotionInfo (string uid, DateTime lastTimeShown)
       {
           this.uid = uid;
           this.lastTimeShowed = lastTimeShown;
       }
    }
}
