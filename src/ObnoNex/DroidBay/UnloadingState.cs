using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using UnityEngine;
using static ElmeNex.StatesMachine.FSM;

namespace ObnoNex.DroidBay
{
    /// <summary>
    /// The planet was left: the bay camera goes back into the bay (worldTransform) and travels back to the
    /// bay view kept by the loading state, then the bay state follows.
    /// </summary>
    [System.Serializable]
    public class UnloadingState : FSMState
    {
        private DroidBayFSM myOwner;
        private Camera bayView;

        public override void Init()
        {
            base.Init();
            myOwner = (DroidBayFSM)base.owner;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            RenneZoUtils utils = Singleton<RenneZoUtils>.Instance;
            utils.QuitParentOf(myOwner.MainCamera.transform);
            myOwner.MainCamera.transform.SetParent(myOwner.worldTransform);

            bayView = utils.GetBackup();
            if (bayView != null)
            {
                utils.InitBlending(myOwner.MainCamera);
            }

            myOwner.RaiseOnDroidBayFSMChangedState();
        }

        public override void Update()
        {
            base.Update();

            if (bayView == null || Singleton<RenneZoUtils>.Instance.BlendCameraProperties(myOwner.MainCamera, bayView))
            {
                bayView = null;
                myOwner.ChangeStateToDroidBay();
            }
        }
    }
}
