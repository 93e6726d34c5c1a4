/*
 * Debug keyboard shortcuts: keys 1, 2 and 3 ask the LoadingScreen singleton to load a fixed scene
 * in portrait. Each call's return value is ignored, so a press made while a load is under way is
 * dropped silently.
 */
using UnityEngine;

namespace ObnoNex.Menu.Loading
{
    /// <summary>
    /// Handles the loading of the scenes
    /// </summary>
    public class TestLoading : MonoBehaviour
    {
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                LoadCinematic();
            }

            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                LoadMap();
            }

            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                LoadIntro();
            }
        }

        public void LoadCinematic()
        {
            // Accessing Instance creates the loading screen if none exists, which also runs its
            // Awake.
            LoadingScreen.Instance.LoadScene("Cinematic Test", ScreenOrientation.Portrait);
        }

        public void LoadMap()
        {
            LoadingScreen.Instance.LoadScene("Map_Tatooine", ScreenOrientation.Portrait);
        }

        public void LoadIntro()
        {
            LoadingScreen.Instance.LoadScene("Home", ScreenOrientation.Portrait);
        }

    } // end class
} // end namespace
