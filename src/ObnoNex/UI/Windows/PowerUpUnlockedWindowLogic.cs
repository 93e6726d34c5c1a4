/*
 * Window logic for the power-up unlocked message. PlayLevel loads the next level through
 * levelLoader at Normal difficulty, but only when progression named "coreMemories" exists for the
 * current path. OpenPrelevel closes this window and, when a window animation ends, opens the level
 * info of the current level's button on the map.
 */
using UnityEngine;
using ObnoNex.Maps;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.blackBoard;

namespace ObnoNex.UI.Windows
{
    public class PowerUpUnlockedWindowLogic : RenneZoWindowLogic
    {
        public UITutorialLevelLoader levelLoader;

        private void OnDestroy()
		{
			if (Singleton<WindowManager>.IsInstanceValid)
			{
				Singleton<WindowManager>.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;
			}
		}

        public void PlayLevel()
        {
            if (Singleton<DordaTo>.Instance.memoryCard.progression.ExistProgression(Singleton<MapFSM>.Instance.pathDrawer.name, "coreMemories"))
            {
                LoadLevel();
            }
        }

        public void OpenPrelevel()
        {
			// The handler unsubscribes itself on its first call, and OnDestroy also removes it, so
			// it runs at most once for each subscription.
			Singleton<WindowManager>.Instance.OnWindowAnimationEnd += HandleWindowAnimationEnd;

            //Break to close Power Ups Message
            ExitButton();
        }

        private void LoadLevel()
        {
            if(levelLoader != null)
            {
                levelLoader.LoadNextLevelDelayed( BlackBoard.DifficultEnum.Normal );
            }
        }

		void HandleWindowAnimationEnd(Window window, GUIAnimationContext animation)
		{
			Singleton<WindowManager>.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;

			int currentLevel = Singleton<BlackBoard>.Instance.LevelNumber;
			AbstractLevelButton levelButton = Singleton<MapFSM>.Instance.pathDrawer.GetBaseFromLevelIndex(currentLevel);

			if (levelButton != null)
			{
				levelButton.OpenButtonLevelInfo ();
			}
		}
    }
}
