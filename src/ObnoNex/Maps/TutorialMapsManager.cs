/*
 * Chooses at most one map tutorial popup when the map scene starts, based on the last level result
 * on BlackBoard and flags stored in PlayerPrefs. Start checks four cases in order: first key after
 * winning level 1, replay-for-key after winning level 9 on Normal, heroic unlock after winning
 * level 9 on Expert, and a delayed welcome when not coming from a game. Each launcher passes its
 * text to the MapTutorialPopup window through a WindowViewConfiguration, then records a shown flag
 * and a CurrentTutorial value. The replay case chains a second popup by listening for the first
 * popup's exit animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObnoNex.UI.Windows;
using ObnoNex.blackBoard;

namespace ObnoNex.Maps
{
    public class TutorialMapsManager : MonoBehaviour
    {
        [TextArea]
        public string firstKeyText = "A memory shard. Thank the maker! Once I find enough of these, I should be able to access BB-8's most heroic memories.";

        [TextArea]
        public string replayForKeyText1 = "Oh no! You don’t have enough memory shards to enter this Heroic Memory. Let’s go back and replay a level.";

        [TextArea]
        public string replayForKeyText2 = "Replay Level 9 to earn another memory shard.";

        [TextArea]
        public string heroicUnlockedText = "Now that’s just wonderful! Let’s go back to the Heroic Memory now that we’ve got all the required memory shards.";
        [TextArea]
        public string welcomeText = "So, this is what BB-8's memory looks like. I must say,  it seems a rather chaotic landscape…";

        public float welcomeTutorialDelayTime;
        /// <summary>
        /// Values written under PLAYER_PREF_CURRENT_TUTORIAL come from these constants or are 0,
        /// depending on the launcher.
        /// </summary>
        const int FIRST_KEY_TUTORIAL = 1;
        const int REPLAY_FOR_KEY_TUTORIAL = 2;
        const int FIRST_HEROIC_TUTORIAL = 3;
        const int WELCOME_TUTORIAL = 4;
        const string PLAYER_PREF_CURRENT_TUTORIAL = "CurrentTutorial";
        /// <summary>
        /// The welcome flag is stored as 1 once shown and checked with != 1; the other shown flags
        /// use their own literal keys and are checked for == 0.
        /// </summary>
        const string PLAYER_PREF_WELCOME_TUTORIAL = "WELCOME_TUTORIAL";

        void Awake()
        {
            MapTutorialPanelWindowLogic.OnTutorialNextStep += MapTutorialPanelWindowLogic_OnTutorialNextStep;
        }
        void OnDestroy()
        {
            MapTutorialPanelWindowLogic.OnTutorialNextStep -= MapTutorialPanelWindowLogic_OnTutorialNextStep;

            // WindowManager may already be gone during teardown, so the handler is only removed
            // while its instance is valid.
            if (WindowManager.IsInstanceValid)
            {
                WindowManager.Instance.OnWindowAnimationEnd -= WindowManager_Instance_OnWindowAnimationEnd;

            }
        }
        void MapTutorialPanelWindowLogic_OnTutorialNextStep()
        {
        }
        void LaunchFirstKeyTutorial()
        {
            List<object> parameter = new List<object>();
            // The popup text is the only entry in the configuration list.
            parameter.Add(firstKeyText);

            WindowViewConfiguration parameters = new WindowViewConfiguration(parameter);
            WindowManager.Instance.NavigateTo(WindowId.MapTutorialPopup, parameters, NavigationActionPriority.ExecuteIfReady);

            // The flag is set as soon as the popup is requested, so it does not return on later
            // visits even if closed at once.
            PlayerPrefs.SetInt("FirstKeyTutorial", 1);
            PlayerPrefs.SetInt(PLAYER_PREF_CURRENT_TUTORIAL, 0);
        }
        void LaunchReplayForKeyTutorial()
        {
            List<object> parameter = new List<object>();
            parameter.Add(replayForKeyText1);

            WindowViewConfiguration parameters = new WindowViewConfiguration(parameter);

            // Subscribing before navigating ensures this popup's exit animation is observed.
            WindowManager.Instance.OnWindowAnimationEnd += WindowManager_Instance_OnWindowAnimationEnd;
            WindowManager.Instance.NavigateTo(WindowId.MapTutorialPopup, parameters, NavigationActionPriority.ExecuteIfReady);

            PlayerPrefs.SetInt("ReplayForKeyTutorial", 1);
            PlayerPrefs.SetInt(PLAYER_PREF_CURRENT_TUTORIAL, REPLAY_FOR_KEY_TUTORIAL);
        }

        void WindowManager_Instance_OnWindowAnimationEnd(Window window, GUIAnimationContext animation)
        {
            // Other windows and other animation phases are ignored; only the exit of the tutorial
            // popup starts the second step.
            if (window.WindowId == WindowId.MapTutorialPopup && animation == GUIAnimationContext.Exit)
            {
                // The handler is removed before the next popup opens, so the second popup's exit
                // does not chain again.
                WindowManager.Instance.OnWindowAnimationEnd -= WindowManager_Instance_OnWindowAnimationEnd;
                WindowManager.Instance.OnWindowAnimationEnd -= WindowManager_Instance_OnWindowAnimationEnd;
                List<object> parameter = new List<object>();
                // The second popup gets a null first entry followed by its text, unlike the
                // single-entry lists elsewhere.
                parameter.Add(null);
                parameter.Add(replayForKeyText2);

                WindowViewConfiguration parameters = new WindowViewConfiguration(parameter);
                WindowManager.Instance.NavigateTo(WindowId.MapTutorialPopup, parameters, NavigationActionPriority.ExecuteIfReady);

                PlayerPrefs.SetInt("ReplayForKeyTutorial", 1);
                PlayerPrefs.SetInt(PLAYER_PREF_CURRENT_TUTORIAL, REPLAY_FOR_KEY_TUTORIAL);
            }
        }
        void LaunchHeroicUnlockedTutorial()
        {
            List<object> parameter = new List<object>();
            parameter.Add(heroicUnlockedText);

            WindowViewConfiguration parameters = new WindowViewConfiguration(parameter);
            WindowManager.Instance.NavigateTo(WindowId.MapTutorialPopup, parameters, NavigationActionPriority.ExecuteIfReady);

            PlayerPrefs.SetInt("HeroicUnlockedTutorial", 1);
            PlayerPrefs.SetInt(PLAYER_PREF_CURRENT_TUTORIAL, 0);
        }
        void LaunchWelcomeTutorial()
        {
            List<object> parameter = new List<object>();
            parameter.Add(welcomeText);

            WindowViewConfiguration parameters = new WindowViewConfiguration(parameter);
            WindowManager.Instance.NavigateTo(WindowId.MapTutorialPopup, parameters, NavigationActionPriority.ExecuteIfReady);

            PlayerPrefs.SetInt(PLAYER_PREF_WELCOME_TUTORIAL, 1);
            PlayerPrefs.SetInt(PLAYER_PREF_CURRENT_TUTORIAL, WELCOME_TUTORIAL);
        }
        void Start()
        {

            // Only the first matching branch runs, so a visit shows at most one tutorial. For
            // example, winning level 9 on Expert with HeroicUnlockedTutorial unset shows the
            // heroic text, even if the welcome was never seen.
            if (BlackBoard.Instance.LevelNumber == 1 && BlackBoard.Instance.isWin && PlayerPrefs.GetInt("FirstKeyTutorial", 0) == 0)
            {
                LaunchFirstKeyTutorial();
            }
            else if (BlackBoard.Instance.LevelNumber == 9 && BlackBoard.Instance.isWin && BlackBoard.Instance.Difficulty == BlackBoard.DifficultEnum.Normal && PlayerPrefs.GetInt("ReplayForKeyTutorial", 0) == 0)
            {
                LaunchReplayForKeyTutorial();
            }
            else if (BlackBoard.Instance.LevelNumber == 9 && BlackBoard.Instance.isWin && BlackBoard.Instance.Difficulty == BlackBoard.DifficultEnum.Expert && PlayerPrefs.GetInt("HeroicUnlockedTutorial", 0) == 0)
            {
                LaunchHeroicUnlockedTutorial();
            }
            else if (!BlackBoard.Instance.cameFromGame && PlayerPrefs.GetInt(PLAYER_PREF_WELCOME_TUTORIAL, 0) != 1)
            {
                StartCoroutine(_LaunchWelcomeTutorial());
            }
        }
        IEnumerator _LaunchWelcomeTutorial()
        {
            // If this object is destroyed during the wait, the coroutine stops, and the welcome is
            // neither shown nor flagged.
            yield return new WaitForSeconds(welcomeTutorialDelayTime);
            LaunchWelcomeTutorial();
        }
    }
}
