/*
 * Read-only wrapper over ItemsDataJson that exposes its item rewards, power-ups and boxes lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Core.Json.Areas
{
    public class Items
    {
        private ItemsDataJson itemsData;

        public Items(ItemsDataJson itemsData)
        {
            this.itemsData = itemsData;
        }

        /// <summary>
        /// Each property returns the underlying list, so changes made through it affect the loaded
        /// data.
        /// </summary>
        public List<ItemReward> ItemRewards
        {
            get
            {
                return itemsData.itemRewards;
            }
        }

        public List<BasicItemDataJson> PowerUps
        {
            get
            {
                return itemsData.powerUps;
            }
        }

        public List<BoxesJson> Boxes
        {
            get
            {
                return itemsData.boxes;
            }
        }
    }

}
