/*
 * Serializable item record: name, currency key, integer cost and asset bundle name.
 */
namespace Core.Json {
	[System.Serializable]
	public class BasicItemDataJson {
        public string name;
        public CurrencyEnum key;
        public int cost;
        public string assetBundle;
    }
}
