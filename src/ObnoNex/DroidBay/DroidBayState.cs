using System.Collections;
using ObnoNex.blackBoard;
using static ElmeNex.StatesMachine.FSM;

namespace ObnoNex.DroidBay
{
    /// <summary>
    /// The bay itself: the player picks a memory on the hologram. Coming back from a planet the hologram
    /// shows again. Entering the bay from a level goes straight back into the last planet.
    /// </summary>
    [System.Serializable]
    public class DroidBayState : FSMState
    {
        private DroidBayFSM myOwner;

        public override void Init()
        {
            base.Init();
            myOwner = (DroidBayFSM)base.owner;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            FSMState previous = fsm.GetPreviousState();
            if (previous != null && previous == (FSMState)myOwner.unloadingState)
            {
                myOwner.AppearHologram();
            }
            else if (previous == null && BlackBoard.IsInstanceValid && BlackBoard.Instance.cameFromGame)
            {
                myOwner.StartCoroutine(myOwner.AutoLoadLastPlanet());
            }

            myOwner.RaiseOnDroidBayFSMChangedState();
        }
    }
}
