/*
 * Serializable power-up store entry: name, key, power-up key, quantity, integer cost and offer
 * flags.
 */
namespace Core.Json
{
    [System.Serializable]
    public class PowerUpStoreItem
    {
        public string name;
        public string key;
        public string powerupKey;
        public int quantity;
        public int cost;
        public bool isBestOffer;
        public bool isBestValue;
    }
}
