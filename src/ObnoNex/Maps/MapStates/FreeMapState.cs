/*
 * Runs the free-roam map state entered after the scan animation. Enter re-enables the back button,
 * notifies the owner and shows the projector beam at the droid's projector point. Each Update
 * grows the camera far clip plane until it reaches finalFarPlane, sets the floor's last material
 * fade distance from a curve over the camera distance, and passes the camera's DiffTime to the
 * beam. MovingToNextLevel arms a one-shot handler that opens the chosen level's info when an
 * auto-move ends unforced.
 */
using UnityEngine;
using System.Collections;
using static ElmeNex.StatesMachine.FSM;
using ObnoNex.DroidBay;
using ElmeNex.Core.Utils;
using ObnoNex.UI.Windows;

namespace ObnoNex.Maps.MapStates
{
    [System.Serializable]
    public class FreeMapState : FSMState
    {
        private MapFSM myOwner;

        public ProjectorBeamController projectorBeam;
        public AnimationCurve maxFadeDistanceHologramCurve;

        /// <summary>
        /// Growth stops once the plane reaches this value, though it can pass it by one frame's
        /// step.
        /// </summary>
        public float finalFarPlane = 300;
        private float fadeDistance;
        private int levelToAutomoving;

        /// <summary>
        /// levelToAutomoving is overwritten by the latest call; the handler removes itself after
        /// one event.
        /// </summary>
        public void MovingToNextLevel(int levelindex)
        {
            MovePathCameraBehaviour.OnAutoMovingEnded += MovePathCameraBehaviour_OnAutoMovingEnded;
            levelToAutomoving = levelindex;
        }

        public override void Init ()
        {
            base.Init ();
            myOwner = (MapFSM)base.owner;
        }

        public override void Enter (System.Collections.Hashtable _parameters)
        {
            base.Enter (_parameters);
            ((DroidBayWindow)Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator).EnableBackButton();

            myOwner.LaunchOnFreeState();
            
            ActivateDroidProjector();
        }

        public override void Update ()
        {
            base.Update ();

            if (myOwner.cameraMap.farClipPlane < finalFarPlane) 
            {
                // Example: starting from 0.1 at 60 fps it adds about 0.33 per frame and takes
                // about 15 seconds to reach 300.
                myOwner.cameraMap.farClipPlane += Time.deltaTime*20;
            }

            // The comparison avoids writing the material property on frames where the curve result
            // is unchanged.
            if(fadeDistance != maxFadeDistanceHologramCurve.Evaluate(myOwner.moveCameraBehaviour.T_CurrentDistance))
            {
                fadeDistance = maxFadeDistanceHologramCurve.Evaluate(myOwner.moveCameraBehaviour.T_CurrentDistance);
                // Only the floor's last material gets the fade distance.
                myOwner.floorRenderer.materials[myOwner.floorRenderer.materials.Length-1].SetFloat("_FadeDistance", fadeDistance);
            }

            projectorBeam.UpdateSpeed(myOwner.moveCameraBehaviour.DiffTime);
        }

        public override void Exit (FSMState _nextState)
        {
            base.Exit (_nextState);
            
            DeactivateDroidProjector();
            
            MovePathCameraBehaviour.OnAutoMovingEnded -= MovePathCameraBehaviour_OnAutoMovingEnded;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Exit(null);
        }

        private void ActivateDroidProjector() 
        {
            if (Singleton<DroidBayFSM>.IsInstanceValid) 
            {
                // The beam is moved only when a DroidBayFSM instance exists; otherwise it keeps
                // its current position.
                projectorBeam.transform.position = Singleton<DroidBayFSM>.Instance.CurrentMemoryData.memoryDroid.projectorPoint.transform.position;
            }

            if(projectorBeam != null) 
            {
                projectorBeam.gameObject.SetActive(true);
            }
        }

        private void DeactivateDroidProjector() 
        {
            if(projectorBeam != null) 
            {
                projectorBeam.gameObject.SetActive(false);
            }
        }

        void MovePathCameraBehaviour_OnAutoMovingEnded (bool isForced)
        {
            MovePathCameraBehaviour.OnAutoMovingEnded -= MovePathCameraBehaviour_OnAutoMovingEnded;

            // A forced end of the auto-move skips opening the level info.
            if(!isForced)
            {
                Singleton<MapFSM>.Instance.pathDrawer.GetBaseFromLevelIndex(levelToAutomoving).OpenButtonLevelInfo();
            }
        }
    }
}
