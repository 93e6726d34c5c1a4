using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using static ElmeNex.StatesMachine.FSM;

namespace ObnoNex.DroidBay
{
    /// <summary>
    /// The planet's map is open: the bay hologram is off and the bay camera stays on the planet view.
    /// </summary>
    [System.Serializable]
    public class PlanetState : FSMState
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

            myOwner.SetActiveHolo(false);
            if (myOwner.endCamera != null)
            {
                Singleton<RenneZoUtils>.Instance.SetParentOf(myOwner.MainCamera.transform, myOwner.endCamera.transform);
            }

            myOwner.RaiseOnDroidBayFSMChangedState();
        }
    }
}
