/*
 * Opens the age-confirmation screen. Once the DordaTo manager reports ready, this singleton builds
 * a one-state FSM, switches on the BlackBoard object and shows the AgeConfirmMain window through
 * WindowManager. If DordaTo is already ready in Awake, setup runs at once; otherwise it waits for
 * OnDordaToReady. The menu state only forwards to the base FSMState.
 */
using System.Collections;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;

public class AgeGateFSM : ElmeNex.Core.Utils.Singleton<AgeGateFSM>
{
    [UnityEngine.Header("FSM")]
    public MenuState menuState;

    public ElmeNex.StatesMachine.FSM fsm;

    /// <summary>
    /// Setup waits until DordaTo is ready; otherwise it subscribes and starts the manager.
    /// </summary>
    void Awake()
    {
        if (DordaTo.IsInstanceValid && DordaTo.isReady)
        {
            InitComponent();
        }
        else
        {
            DordaTo.OnDordaToReady += HandleOnDordaToReady;
            DordaTo.Instance.InitDordaTo();
        }
    }

    void InitComponent()
    {
        fsm = ElmeNex.StatesMachine.FSM.CreateFSM(this);
        fsm.fsmName = "Age Gate FSM";
        fsm.AddFSMState(menuState);

        BlackBoard.Instance.gameObject.SetActive(true);
        // The first entry initialises WindowManager with AgeConfirmMain as its starting window; if
        // it is already initialised, it navigates there instead.
        if (!WindowManager.Instance.Initialized)
            WindowManager.Instance.Init(WindowId.AgeConfirmMain, new UnityEngine.Vector3(0, 10000, 0), null, 1);
        else
            WindowManager.Instance.NavigateTo(WindowId.AgeConfirmMain, null, NavigationActionPriority.ExecuteIfReady);
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        DordaTo.OnDordaToReady -= HandleOnDordaToReady;
        // The "agegate" asset bundle is released together with this object.
        AssetBundles.AssetBundleDownloadManager.UnloadAssetBundle("agegate");
    }
    void HandleOnDordaToReady()
    {
        InitComponent();
    }
    public void ChangeStateToMenu(Hashtable hashtable)
    {
        // Requires InitComponent to have run, because fsm is unset until then.
        fsm.ChangeState(menuState, hashtable);
    }

    [System.Serializable]
    public class MenuState : ElmeNex.StatesMachine.FSM.FSMState
    {
        public override void Init()
        {
            base.Init();
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
        }
    }
}
