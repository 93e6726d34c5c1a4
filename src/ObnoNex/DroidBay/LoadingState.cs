using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using static ElmeNex.StatesMachine.FSM;

namespace ObnoNex.DroidBay
{
    /// <summary>
    /// A planet is loading: the hologram hides and the bay camera travels to the planet view (endCamera).
    /// The first travel keeps a backup of the bay view for the way back. The planet state follows once both
    /// the travel and the scene load have ended.
    /// </summary>
    [System.Serializable]
    public class LoadingState : FSMState
    {
        private DroidBayFSM myOwner;
        private bool isTravelling;

        public override void Init()
        {
            base.Init();
            myOwner = (DroidBayFSM)base.owner;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            myOwner.HideHologram();

            Singleton<RenneZoUtils>.Instance.CreateBackupIfNotExists(myOwner.MainCamera);
            Singleton<RenneZoUtils>.Instance.InitBlending(myOwner.MainCamera);
            isTravelling = true;

            myOwner.RaiseOnDroidBayFSMChangedState();
        }

        public override void Update()
        {
            base.Update();

            if (isTravelling && Singleton<RenneZoUtils>.Instance.BlendCameraProperties(myOwner.MainCamera, myOwner.endCamera))
            {
                isTravelling = false;
                myOwner.SetAsFinishedTransition();
                myOwner.TryToChangeToStatePlanet();
            }
        }

        public override void Exit(FSMState _nextState)
        {
            isTravelling = false;
            base.Exit(_nextState);
        }
    }
}
