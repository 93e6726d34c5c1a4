/*
 * Serializable coin store entry: name, key, quantity, float cost, offer flags and currency key.
 */
namespace Core.Json
{
    [System.Serializable]
    public class CoinStoreItem
    {
        public string name;
        public string key;
        public int quantity;
        public float cost;
        public bool isBestOffer;
        public bool isBestValue;
        public string currencyKey;
    }
}
