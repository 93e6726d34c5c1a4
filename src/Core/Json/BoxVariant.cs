/*
 * Serializable box definitions: each variant lists possible rewards, each with an item reward
 * string, a family hidden from the inspector, a quantity and a percent.
 */
namespace Core.Json {
    using System.Collections.Generic;
    [System.Serializable]
    public class BoxVariant {
        public List<BoxReward> BoxPossibleRewards;
    }

    [System.Serializable]
    public class BoxReward {
        [ItemReward]
        public string itemRewards;
        [UnityEngine.HideInInspector]
        public FamilyRewards family;
        public int quantity;
        public int percent;
    }
    
}
