/*
 * Tracks which scene is active and which scene was last loaded additively, as values of its own
 * Scene enum. InitComponent records the current active scene and then attaches handlers to Unity's
 * scene events that keep both fields updated. The Is*Loaded properties read those fields. Name
 * matching is case-insensitive, and debug logs appear when DebugController enables SceneControl.
 */
using ElmeNex.Core.Utils;
using UnityEngine;

namespace ObnoNex.SceneManagement
{
    public class SceneManager : MonoBehaviour
    {
        public enum Scene
        {
            None,
            Permissions,
            Splash,
            Main,
            DroidBay,
            Game,
            Map,
            GameUi,
            AgeGate,
            Empty
        }

        protected SceneManager.Scene activeScene;
        public SceneManager.Scene ActiveScene { get { return activeScene; } }

        protected SceneManager.Scene secondScene;
        public SceneManager.Scene SecondScene { get { return secondScene; } }

        /// <summary>
        /// Map counts as loaded in either slot, whereas Game and DroidBay are checked only as the
        /// active scene.
        /// </summary>
        public bool IsMapLoaded { get { return activeScene == SceneManager.Scene.Map || secondScene == SceneManager.Scene.Map; } }
        public bool IsGameLoaded { get { return activeScene == SceneManager.Scene.Game; } }
        public bool IsDroidBayLoaded { get { return activeScene == SceneManager.Scene.DroidBay; } }

        /// <summary>
        /// Should run once: each call attaches another set of anonymous handlers, and they are not
        /// removed here.
        /// </summary>
        public void InitComponent()
        {
            UpdateActiveScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            UnityEngine.SceneManagement.SceneManager.activeSceneChanged += (arg0, arg1) =>
            {
                UpdateActiveScene(arg1.name);
            };

            // Only additive loads change the second scene; single loads are reflected through
            // activeSceneChanged instead.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (arg0, arg1) =>
            {
                if (arg1 == UnityEngine.SceneManagement.LoadSceneMode.Additive)
                {
                    UpdateSecondScene(arg0.name);
                }
            };

            // Any unload, whichever scene it is, resets the second scene to None.
            UnityEngine.SceneManagement.SceneManager.sceneUnloaded += (arg0) =>
            {
                UpdateSecondScene(arg0.name, true);
            };
        }

        private void UpdateActiveScene(string _name)
        {
            // Names are lower-cased before matching, so "3_Game" and "3_game" both map to Game.
            switch (_name.ToLower())
            {
                case "permissions":
                    {
                        activeScene = SceneManager.Scene.Permissions;
                    }
                    break;

                case "0_splash":
                    {
                        activeScene = SceneManager.Scene.Splash;
                    }
                    break;
                case "1_main":
                    {
                        activeScene = SceneManager.Scene.Main;
                    }
                    break;
                case "2_droidbay":
                    {
                        activeScene = SceneManager.Scene.DroidBay;
                    }
                    break;
                // The FTUE variant of the droid bay is reported as the same DroidBay value.
                case "2_droidbay_ftue":
                    {
                        activeScene = SceneManager.Scene.DroidBay;
                    }
                    break;
                case "3_game":
                    {
                        activeScene = SceneManager.Scene.Game;
                    }
                    break;
                case "9_empty":
                    {
                        activeScene = SceneManager.Scene.Empty;
                    }
                    break;
                // Every unrecognized scene name is treated as a map scene, so a new scene becomes
                // Map unless a case is added for it.
                default:
                    {
                        activeScene = SceneManager.Scene.Map;
                    }
                    break;
            }

            // Logs only when the DebugController singleton is valid and SceneControl logging is
            // on.
            if (Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs("SceneControl"))
            {
                Debug.Log("<color=magenta>Current Active Scene: " + activeScene.ToString() + "</color>");
            }
        }

        private void UpdateSecondScene(string _name, bool unload = false)
        {
            if (unload)
            {
                secondScene = SceneManager.Scene.None;
            }
            else
            {
                switch (_name.ToLower())
                {
                    // Only the additive scene named "game ui" maps to GameUi; any other additive
                    // scene is treated as Map.
                    case "game ui":
                        {
                            secondScene = SceneManager.Scene.GameUi;
                        }
                        break;
                    default:
                        {
                            secondScene = SceneManager.Scene.Map;
                        }
                        break;
                }
            }

            if (Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs("SceneControl"))
            {
                Debug.Log("<color=orange>Current Second Scene: " + secondScene.ToString() + "</color>");
            }
        }
    }
}
