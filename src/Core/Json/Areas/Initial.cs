/*
 * Wraps InitialDataJson and exposes the starting soft coins and starting power-ups.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Core.Json.Areas
{
    public class Initial
    {
        private InitialDataJson initialData;

        public Initial(InitialDataJson initialData)
        {
            this.initialData = initialData;
        }

        public int SoftCoins
        {
            get
            {
                return initialData.softCoins;
            }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy.
        /// </summary>
        public List<InitialPowerUp> GetPowerUps()
        {
            return initialData.powerUps;
        }
    }

}
