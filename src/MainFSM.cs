/*
 * Sets up the home screen. After DordaTo is ready, this singleton builds a one-state FSM,
 * activates BlackBoard, auto-loads the configured asset bundles and opens or navigates to
 * HomeMain. isDordaToRegistered records whether Awake subscribed to OnDordaToReady, so OnDestroy
 * unsubscribes only in that case. ChangeStateToMenu needs the fsm that InitComponent creates.
 */
using System.Collections;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;

public class MainFSM : ElmeNex.Core.Utils.Singleton<MainFSM>
{
    [UnityEngine.Header("FSM")]
    public MenuState menuState;

    public ElmeNex.StatesMachine.FSM fsm;

    bool isDordaToRegistered;

    void Awake()
    {
        if (DordaTo.IsInstanceValid && DordaTo.isReady)
        {
            InitComponent();
        }
        else
        {
            isDordaToRegistered = true;
            DordaTo.OnDordaToReady += HandleOnDordaToReady;
            DordaTo.Instance.InitDordaTo();
        }
    }

    void InitComponent()
    {
        fsm = ElmeNex.StatesMachine.FSM.CreateFSM(this);
        fsm.fsmName = "Main FSM";
        fsm.AddFSMState(menuState);

        BlackBoard.Instance.gameObject.SetActive(true);

        DordaTo.Instance.configuration.assetBundles.AutoLoadBundles();

        // The first entry initialises WindowManager with HomeMain as its starting window; if it is
        // already initialised, it navigates there instead.
        if (!WindowManager.Instance.Initialized)
            WindowManager.Instance.Init(WindowId.HomeMain, new UnityEngine.Vector3(0, 10000, 0), null, 1);
        else
            WindowManager.Instance.NavigateTo(WindowId.HomeMain, null, NavigationActionPriority.ExecuteIfReady);
    }
    protected override void OnDestroy()
    {
        if (isDordaToRegistered)
            DordaTo.OnDordaToReady -= HandleOnDordaToReady;
    }
    void HandleOnDordaToReady()
    {
        InitComponent();
    }
    /// <summary>
    /// Requires InitComponent to have run, because fsm is unset until then.
    /// </summary>
    public void ChangeStateToMenu(Hashtable hashtable)
    {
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
