/*
 * Waits for the loading screen, if one exists, and then prepares the map paths, collapses the
 * camera far clip plane to 0.1 and switches to the animation state, which grows the plane back
 * during the scan. Custom actions queued on the owner are launched after that switch.
 */
using UnityEngine;
using System.Collections;
using static ElmeNex.StatesMachine.FSM;
using ObnoNex.Menu.Loading;

namespace ObnoNex.Maps.MapStates
{
    [System.Serializable]
    public class InitMapState : FSMState
    {
        private MapFSM myOwner;

        private bool loadingScreenIsFinished;
        private bool memoryCardIsReady;

        public override void Init()
        {
            base.Init();
            myOwner = (MapFSM)base.owner;
        }
        
        public override void Enter(System.Collections.Hashtable _parameters)
        {
            base.Enter(_parameters);

            CheckLoadingScreen();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Removing the handler here covers an exit that happens before the loading screen
            // ends.
            LoadingScreen.OnEndedLoadingScreen -= HandleOnEndedLoadingScreen;
        }

        public override void Exit (FSMState _nextState)
        {
            // Exit reuses OnDestroy so the loading-screen subscription never outlives the state.
            OnDestroy();
            base.Exit (_nextState);
        }		

        #region LOADING & MEMORY
        private void CheckLoadingScreen()
        {
            if (LoadingScreen.isInstanced())
            {
                LoadingScreen.OnEndedLoadingScreen += HandleOnEndedLoadingScreen;
            }
            else
            {
                // With no loading screen, the switch to the animation state happens inside Enter.
                HandleOnEndedLoadingScreen();
            }
        }

        private void HandleOnEndedLoadingScreen()
        {
            isReady();

            if(myOwner.CustomActions.Count > 0) 
            {
                myOwner.LaunchOnCustomEnter();
            }
        }

        private void isReady() 
        {
            myOwner.pathDrawer.CheckPaths(true, false);
            // Near-zero so the scan starts from an almost empty view; AnimationMapState restores
            // the plane as its timer runs.
            myOwner.cameraMap.farClipPlane = 0.1f;
            myOwner.ChangeStateToAnimationMap(null);
        }
        #endregion
    }
}
