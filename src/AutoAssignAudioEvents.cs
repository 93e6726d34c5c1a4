/*
 * Inspector table of audio event names for each tile type. Each entry holds one name per tile
 * event (created, activated, destroyed, matched, falling) plus a free-fall variant of each.
 */
using UnityEngine;

using ObnoNex.AppManager;

public class AutoAssignAudioEvents : MonoBehaviour {

    // basic tiles stuff
    [System.Serializable]
    public class BasicTileAudioHack
    {
        [TileTypeAttribute]
        public int tileType;

        public string created;
        public string activated;
        public string destroyed;
        public string matched;
        public string falling;

        public string freeFallCreated;
        public string freeFallActivated;
        public string freeFallDestroyed;
        public string freeFallMatched;
        public string freeFallFalling;
    }

    /// <summary>
    /// One entry per tile type that needs its own audio events.
    /// </summary>
    public BasicTileAudioHack[] specialTilesAudioEvents;
}
