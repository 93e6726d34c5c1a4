/// <summary>
/// Where the memory shards of a reward fly: to the currency counter of the UI or to the node on the map.
/// </summary>
public enum MemoryShardRewardAnimationMode
{
    GO_TO_UI = 0,
    GO_TO_NODE = 1,
}
