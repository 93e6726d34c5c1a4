/*
 * Launches the tutorial at a chosen point of level start. For level loaded, board shown, game
 * started or objective panel, Awake launches at once if TutorialBoardController already records
 * that point; otherwise it subscribes to the matching Match3Logic event. Any other initType
 * launches immediately. Each handler unsubscribes from all four events before launching, so the
 * launch happens once, and OnDestroy unsubscribes too. ManageTutorialLaunching is the virtual hook
 * that plays the items.
 */
using ElmeNex.Core.Utils;

public class OnInitLevelTutorialLauncher : AbstractTutorialLauncher
{
    /// <summary>
    /// AWAKE falls to the default case, which launches during Awake.
    /// </summary>
    public InitLauncherType initType = InitLauncherType.AWAKE;
    private void Awake ()
    {
        Configure ();
    }

    void OnDestroy ()
    {
        UnsubscribeEvents ();
    }

    void Configure ()
    {
        switch (initType) {
        case InitLauncherType.LEVEL_LOADED:
            ConfigureOnLevelLoaded ();
            break;
        case InitLauncherType.BOARD_SHOW:
            ConfigureOnShowBoard ();
            break;
        case InitLauncherType.START_GAME:
            ConfigureOnStartGame ();
            break;
        case InitLauncherType.OBJECTIVE_PANEL:
            ConfigureOnObjectivePanel ();
            break;
        default:
            ManageTutorialLaunching ();
            break;
        }
    }
    void ConfigureOnLevelLoaded ()
    {
        if (Singleton<TutorialBoardController>.Instance.levelLoaded) {
            ManageTutorialLaunching ();
        } else {
            Match3Logic.OnLevelLoaded += HandleOnLevelLoaded;
        }
    }
    void ConfigureOnShowBoard ()
    {
        if (Singleton<TutorialBoardController>.Instance.boardShowed) {
            ManageTutorialLaunching ();
        } else {
            Match3Logic.OnShowBoard += HandleOnShowBoard;
           
        }
    }

    void ConfigureOnStartGame ()
    {
        if (Singleton<TutorialBoardController>.Instance.startedGame) {
            ManageTutorialLaunching ();
        } else {
            Match3Logic.OnStartGame += HandleOnStartGame;
           
        }
    }

    void ConfigureOnObjectivePanel ()
    {
        if (Singleton<TutorialBoardController>.Instance.objectivePanel) {
            ManageTutorialLaunching ();
        } else {
            Match3Logic.OnShowObjectivePanel += Match3Logic_OnShowObjectivePanel;
        }
    }

    /// <summary>
    /// Called from every handler and from OnDestroy, so whichever event fires first ends all four
    /// subscriptions.
    /// </summary>
    void UnsubscribeEvents ()
    {
        Match3Logic.OnLevelLoaded -= HandleOnLevelLoaded;

        Match3Logic.OnShowBoard -= HandleOnShowBoard;
      
        Match3Logic.OnStartGame -= HandleOnStartGame;
        
        Match3Logic.OnShowObjectivePanel -= Match3Logic_OnShowObjectivePanel;
    }

    private void HandleOnLevelLoaded ()
    {
        UnsubscribeEvents ();
        ManageTutorialLaunching ();
    }

    private void HandleOnShowBoard (float arg1, float arg2)
    {
        UnsubscribeEvents ();

        // Launching waits until the end of the current frame rather than happening inside the
        // event.
        StartCoroutine (DelayPlayTutorial ());
    }

    private System.Collections.IEnumerator DelayPlayTutorial ()
    {
        yield return new UnityEngine.WaitForEndOfFrame ();
        ManageTutorialLaunching ();
    }

    private void HandleOnStartGame (int boardNum)
    {
        // Only board 0 triggers the launch; other board numbers keep the subscription.
        if (boardNum == 0) {
            UnsubscribeEvents ();
            ManageTutorialLaunching ();
        }
    }

    private void Match3Logic_OnShowObjectivePanel ()
    {
        UnsubscribeEvents ();
        ManageTutorialLaunching ();
    }

    protected virtual void ManageTutorialLaunching ()
    {
        PlayTutorialItems ();
    }

}
