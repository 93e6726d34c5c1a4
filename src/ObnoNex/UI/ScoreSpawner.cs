using UnityEngine;

namespace ObnoNex.UI
{
    /// <summary>
    /// On the game UI: gives the panels and goal frames the manager of the floating labels they show.
    /// </summary>
    public class ScoreSpawner : MonoBehaviour
    {
        public SWFloatingLabelManager floatingLabelManager;

        void Awake()
        {
            if (floatingLabelManager == null)
            {
                floatingLabelManager = GetComponentInChildren<SWFloatingLabelManager>(true);
            }
        }
    }
}
