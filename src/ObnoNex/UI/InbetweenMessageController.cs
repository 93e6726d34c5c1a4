/*
 * Holds two plain data types: WaitingTile pairs a tile with a waiting flag, and MultiGoalAnchors
 * wraps a serializable list of anchor transforms for the inspector.
 */
using ObnoNex.AppManager;
using UnityEngine;
using UnityEngine.UI;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using TMPro;


namespace ObnoNex.UI
{
    public class WaitingTile
    {
        public AbstractTile tile;
        public bool isWaiting;

        public WaitingTile(AbstractTile _tile, bool _isWaiting)
        {
            tile = _tile;
            isWaiting = _isWaiting;
        }
    }

    [System.Serializable]
    public class MultiGoalAnchors
    {
        public System.Collections.Generic.List<Transform> anchors;
    }
}
