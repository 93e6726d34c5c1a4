/*
 * Plays the tutorial items after a won level, once the window with windowId finishes its exit
 * animation. Start subscribes to the window manager's animation-end event only when the
 * blackboard's level, chapter, win flag and difficulty match, where -1 matches any difficulty. The
 * handler ignores other windows and other animations, then unsubscribes and plays.
 */
using ElmeNex.Core.Utils;
using ObnoNex.blackBoard;

public class OnPopupShownInAfterWonLevelLauncher : AbstractTutorialLauncher
{

    /// <summary>
    /// The level number.
    /// </summary>
    public int levelNumber;
    public string chapter;
    public int difficulty;

    public WindowId windowId;

    void Start ()
    {
        if (Singleton<BlackBoard>.Instance.LevelNumber == levelNumber &&
            Singleton<BlackBoard>.Instance.chapterName == chapter &&
            Singleton<BlackBoard>.Instance.isWin) {
            if (difficulty == -1 || (int)Singleton<BlackBoard>.Instance.Difficulty == difficulty) {
                Singleton<WindowManager>.Instance.OnWindowAnimationEnd += HandleWindowAnimationEnd;
            }
        }
    }

    void OnDestroy ()
    {
        // The window manager instance is checked first, so teardown does not touch a manager that
        // is no longer valid.
        if (Singleton<WindowManager>.IsInstanceValid) {
            Singleton<WindowManager>.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;
        }
    }

    void HandleWindowAnimationEnd (Window window, GUIAnimationContext animation)
    {
        if (window.WindowId == windowId && animation == GUIAnimationContext.Exit) {
            if (Singleton<WindowManager>.IsInstanceValid) {
                Singleton<WindowManager>.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;
            }

            PlayTutorialItems ();
        }
    }
}
