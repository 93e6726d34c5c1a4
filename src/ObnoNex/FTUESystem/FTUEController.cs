/*
 * Routes Unity scene load and unload events to two FTUE handlers: the 3_Game scene goes to
 * GameFTUE, and every other scene except 9_Empty goes to ProgressionFTUE. InitComponent subscribes
 * to the events and builds both handlers from the configured tweaks. OnDestroy unsubscribes and
 * destroys the handlers.
 */
using Core.Json;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ObnoNex.FTUESystem
{
    public class FTUEController : MonoBehaviour
    {
        #region Init
        GameFTUE gameFTUE;
        ProgressionFTUE progressionFTUE;

        public void InitComponent()
        {
            SceneManager.sceneLoaded += SceneManager_sceneLoaded;
            SceneManager.sceneUnloaded += SceneManager_sceneUnloaded;

            // MAKE SURE ALL THE FTUEs LAUNCH BEFORE THE FIRST SCENELOADED IS HIT IF THEY NEED IT (see Start function of PowerMenuController)
            gameFTUE = new GameFTUE(this, DordaTo.Instance.configuration.ftue.GetGameFTUETweaks());
            progressionFTUE = new ProgressionFTUE(this, DordaTo.Instance.configuration.ftue.GetProgressionFTUETweaks());

            // The scene already active when InitComponent runs raised no sceneLoaded event for
            // this listener, so it is replayed by hand once both handlers exist.
            SceneManager_sceneLoaded(SceneManager.GetActiveScene(), LoadSceneMode.Single);

        }

        void OnDestroy()
        {
            SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
            SceneManager.sceneUnloaded -= SceneManager_sceneUnloaded;

            if (gameFTUE != null) { gameFTUE.Destroy(); };
            if (progressionFTUE != null) { progressionFTUE.Destroy(); };
        }

        #endregion Init

        #region   Interface Events

        private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode arg1)
        {
         
            if (scene.name == "3_Game")
            {
                gameFTUE.SceneLoaded(scene.name);
            }
            else if (scene.name != "9_Empty")
            {
                progressionFTUE.SceneLoaded(scene.name);
            }
        }

        void SceneManager_sceneUnloaded(Scene scene)
        {
            // Every coroutine running on this component is stopped on each unload, whatever the
            // scene, before the handler is told.
            StopAllCoroutines();
   
            if (scene.name == "3_Game")
            {
                gameFTUE.SceneUnloaded(scene.name);
            }
            else if (scene.name != "9_Empty")
            {
                progressionFTUE.SceneUnloaded(scene.name);
            }
        }
        #endregion  Interface Events

    }
}
