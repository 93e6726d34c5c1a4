using UnityEngine;
using ObnoNex.Menu.Loading;

namespace ObnoNex.Menu.PlanetsMap
{
    /// <summary>
    /// Class GotoMapButton. Only used on temporal solutions
    /// </summary>
    public class GotoMap : MonoBehaviour 
    {
        public string scene;

        /// <summary>
        /// Loads the map.
        /// </summary>
        public void LoadMap()
        {
            // Uses the default portrait orientation and the default wipe.
            LoadingScreen.Instance.LoadScene(scene);
        }

    } // end class
} // end namespace
