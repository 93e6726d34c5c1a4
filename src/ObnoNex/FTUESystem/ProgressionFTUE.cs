/*
 * Applies configured first-time-user tweaks each time a scene loads. SceneLoaded walks the tweak
 * list in order. For each tweak, CheckTweak tests the tweak's validation rule against the saved
 * progression of its chapter. Each match starts a coroutine on the owning FTUEController, picked
 * by the tweak's condition. Most coroutines first compare the stored scene name, then poll every
 * frame until a DroidBay window or the map is ready, and then disable UI, pin the map, or play
 * audio. SceneUnloaded clears the stored scene name and stops every coroutine on the owner, so
 * pending waits do not carry over into the next scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ElmeNex.Engine.Splashes;
using SaveGame.Slots;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using Core.Json;
using ObnoNex.DroidBay;
using ObnoNex.Maps;
using ObnoNex.UI.Windows;
using UnityEngine;

namespace ObnoNex.FTUESystem
{
    public class ProgressionFTUE : AbstractFTUE
    {
        #region Constants
        /// <summary>
        /// ExecuteTweak maps each value to the coroutine of the same name, except LockLives, which
        /// starts LockUILives.
        /// </summary>
        public enum FTUEProgressionCondition
        {
            SplashToGameLevel0 = 0,
            LockBasicUIDroidBay = 1,
            LockUIMemoryShard = 2,
            LockUIGems = 3,
            LockLives = 4,
            LockTips = 5,
            LoadMapInSpecificNode = 6,
            OverrideLevelPopup = 7,
            HideOffer = 8,
            CustomActionEnterMapFSM = 9,
            HideAlbumButton = 10,
            SendAudioEvent = 11,
            SendVOAudioEvent = 12,
            CustomActionUnlockGate = 13,
        }
        #endregion

        /// <summary>
        /// Set by SceneLoaded before any tweak starts and reset to empty on unload. Coroutines
        /// compare it with scene names, but LockTips and both CustomAction coroutines never read
        /// it.
        /// </summary>
        private string sceneLoaded;
        /// <summary>
        /// Hosts every coroutine this class starts, so stopping the owner's coroutines also cancels
        /// any tweak still waiting.
        /// </summary>
        private FTUEController owner;

        /// <summary>
        /// Evaluated in list order on every scene load. Each entry supplies validationData for
        /// CheckTweak and a string parameters array whose layout depends on the condition.
        /// </summary>
        private List<FTUEProgressionTweak> progressionTweak;

        /// <summary>
        /// Chapter whose farthest finished level LockBasicUIDroidBay reads and
        /// LoadMapInSpecificNode writes.
        /// </summary>
        private const string LEVEL_0_CHAPTER = "Jakku Level 0";
        private const string WELCOME_TUTORIAL = "DroidBay_0_Tutorial_1_Welcome";
        /// <summary>
        /// PlayerPrefs key; a stored value of 1 makes LockBasicUIDroidBay stop before touching any
        /// UI.
        /// </summary>
        private const string LEVEL_0_PASSED = "Level_0_passed";

        public ProgressionFTUE(FTUEController owner, List<FTUEProgressionTweak> progressionTweak)
        {
            this.progressionTweak = progressionTweak;
            this.owner = owner;
        }

        #region Implements of interface
        /// <summary>
        /// Tweaks do not wait on each other. All matching coroutines start in the same call, and a
        /// coroutine that yields does not delay the ones after it. Unity runs each coroutine up to
        /// its first yield inside StartCoroutine.
        /// </summary>
        public override void SceneLoaded(string scene)
        {
            sceneLoaded = scene;
            int tweaksCount = this.progressionTweak.Count;
            for (int i = 0; i < tweaksCount; i++)
            {
                if (CheckTweak(this.progressionTweak[i].validationData))
                {
                    ExecuteTweak(this.progressionTweak[i]);
                }
            }
        }

        /// <summary>
        /// Stopping the owner's coroutines ends any loop still polling for a window or map that
        /// belonged to the unloaded scene.
        /// </summary>
        public override void SceneUnloaded(string scene)
        {
            this.sceneLoaded = string.Empty;
            owner.StopAllCoroutines();
        }

        public override void Destroy()
        {
        }
        #endregion

        #region Parent private methods
        /// <summary>
        /// Any missing input or singleton logs an error and returns false, so the tweak is skipped.
        /// lastLevelPlayed is a 0-based index, while data.levelNumber and data.fromLevel are
        /// 1-based, hence the "- 1" in each comparison. The two "last level" flags return directly.
        /// The other flags are tried one after another, so a tweak with several of them set passes
        /// if any one matches.
        /// </summary>
        protected override bool CheckTweak(ValidationData data)
        {
            if (data == null)
            {
                Debug.LogError("[ProgressionFTUE] - CheckTweak: Data is NULL");
                return false;
            }

            if (!Singleton<DordaTo>.IsInstanceValid)
            {
                Debug.LogError("[ProgressionFTUE] - CheckTweak: DordaTo instance is NULL");
                return false;
            }

            if (Singleton<DordaTo>.Instance.memoryCard == null)
            {
                Debug.LogError("[ProgressionFTUE] - CheckTweak: memoryCard is NULL");
                return false;
            }

            if (Singleton<DordaTo>.Instance.memoryCard.progression == null)
            {
                Debug.LogError("[ProgressionFTUE] - CheckTweak: progression is NULL");
                return false;
            }

            var lastLevelPlayed = Singleton<DordaTo>.Instance.memoryCard.progression.
            FarthestLevelFinished(data.chapterName, "coreMemories");

            // Example: GetNodeCount returns 10, so the last index is 9. This passes only when
            // index 9 is the farthest finished, the BlackBoard's LevelNumber is 10, and isWin is
            // set, meaning the run that just ended was a win of that final level.
            if (data.onlyAfterWinLastLevel)
            {
                return lastLevelPlayed == 
                    Singleton<DordaTo>.Instance.configuration.progression.GetNodeCount(data.chapterName) - 1
                    && Singleton<BlackBoard>.Instance.LevelNumber - 1 == lastLevelPlayed
                    && Singleton<BlackBoard>.Instance.isWin;
            }

            // Same chapter-complete test, but it passes only when the run just ended was not a win
            // of the final level. For a given state this and the previous branch can never both be
            // true.
            if (data.onlyAfterLastLevel)
            {
                return lastLevelPlayed == 
                    Singleton<DordaTo>.Instance.configuration.progression.GetNodeCount(data.chapterName) - 1
                    && (Singleton<BlackBoard>.Instance.LevelNumber - 1 != lastLevelPlayed
                    || !Singleton<BlackBoard>.Instance.isWin);
            }

            // Exact match. With levelNumber 3, this passes only when the farthest finished index
            // is 2.
            if (data.isOnlyOne && lastLevelPlayed == data.levelNumber - 1)
             {
                return true;
             }

             // With levelNumber 3, any farthest index up to 2 passes, including -1 or other values
             // below 0 if FarthestLevelFinished returns them.
             if (data.isUntil && lastLevelPlayed <= data.levelNumber - 1)
             {
                return true;
             }

            // Inclusive range. With fromLevel 2 and levelNumber 4, farthest indices 1, 2 and 3
            // pass.
            if (data.isRanged && lastLevelPlayed >= data.fromLevel - 1 && lastLevelPlayed <= data.levelNumber - 1)
            {
                return true;
            }

            // A tweak with none of the three level flags set always applies once the null checks
            // pass.
            if (!data.isRanged && !data.isUntil && !data.isOnlyOne)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each enum value has its own case. An int cast to the enum outside 0 to 13 starts
        /// nothing.
        /// </summary>
        private void ExecuteTweak(FTUEProgressionTweak progressionTweak)
        {
            switch (progressionTweak.progressionCondition)
            {
                case FTUEProgressionCondition.SplashToGameLevel0:
                    owner.StartCoroutine(SplashToGameLevel0(progressionTweak));
                    break;
                case FTUEProgressionCondition.LockBasicUIDroidBay:
                    owner.StartCoroutine(LockBasicUIDroidBay(progressionTweak));
                    break;
                case FTUEProgressionCondition.LockUIMemoryShard:
                    owner.StartCoroutine(LockUIMemoryShard(progressionTweak));
                    break;
                case FTUEProgressionCondition.LockUIGems:
                    owner.StartCoroutine(LockUIGems(progressionTweak));
                    break;
                case FTUEProgressionCondition.LockLives:
                    owner.StartCoroutine(LockUILives(progressionTweak));
                    break;
                case FTUEProgressionCondition.LockTips:
                    owner.StartCoroutine(LockTips(progressionTweak));
                    break;
                case FTUEProgressionCondition.LoadMapInSpecificNode:
                    owner.StartCoroutine(LoadMapInSpecificNode(progressionTweak));
                    break;
                case FTUEProgressionCondition.OverrideLevelPopup:
                    owner.StartCoroutine(OverrideLevelPopup(progressionTweak));
                    break;
                case FTUEProgressionCondition.HideOffer:
                    owner.StartCoroutine(HideOffer(progressionTweak));
                    break;
                case FTUEProgressionCondition.CustomActionEnterMapFSM:
                    owner.StartCoroutine(CustomActionEnterMapFSM(progressionTweak));
                    break;
                case FTUEProgressionCondition.SendAudioEvent:
                    owner.StartCoroutine(SendAudioEvent(progressionTweak));
                    break;
                case FTUEProgressionCondition.HideAlbumButton:
                    owner.StartCoroutine(HideAlbumButton(progressionTweak));
                    break;
                case FTUEProgressionCondition.SendVOAudioEvent:
                    owner.StartCoroutine(SendVOAudioEvent(progressionTweak));
                    break;

                case FTUEProgressionCondition.CustomActionUnlockGate:
                    owner.StartCoroutine(CustomActionUnlockGate(progressionTweak));
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Has no yield, so it runs to the end inside StartCoroutine. It redirects the splash
        /// launcher so both its next and alternative scene are the FTUE DroidBay scene, loaded from
        /// the droidbay/scene bundle. If no launcher is in the scene, nothing changes.
        /// </summary>
        private IEnumerator SplashToGameLevel0(FTUEProgressionTweak progressionTweak)
        {
            if (sceneLoaded != "0_Splash")
                yield break;

            if (Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs("FTUE Tweak"))
                Debug.Log("FTUE Tweak: SplashToGameLevel0", Color.green, Debug.Priority.HIGH);

            SplashesLauncher splashesLauncher = GameObject.FindObjectOfType<SplashesLauncher>();
            if (splashesLauncher != null)
            {
                splashesLauncher.nextLevelName = "2_DroidBay_FTUE";
                splashesLauncher.alternativeScene = "2_DroidBay_FTUE";
                splashesLauncher.bundleName = "droidbay/scene";
            }
        }

        /// <summary>
        /// Unlike the other Lock coroutines, this one also runs in the "2_DroidBay_FTUE" scene.
        /// </summary>
        private IEnumerator LockBasicUIDroidBay(FTUEProgressionTweak progressionTweak)
        {
            if ((!sceneLoaded.Equals("2_DroidBay") && !sceneLoaded.Equals("2_DroidBay_FTUE")))
                yield break;

            if (PlayerPrefs.GetInt(LEVEL_0_PASSED, 0) == 1)
                yield break;

            // Polls once per frame. The "as DroidBayWindow" cast further down relies on this
            // check, since it would otherwise yield null.
            while (Singleton<WindowManager>.Instance.CurrentWindow == null || !(Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator is DroidBayWindow))
            {
                yield return null;
            }

            if (Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs("FTUE Tweak"))
                Debug.Log("FTUE Tweak: LockBasicUIDroidBay", Color.green, Debug.Priority.HIGH);

            // Skipped when the player came from a game. Otherwise a farthest index of 0 means the
            // player is still in the tutorial, and any other value clears the welcome tutorial's
            // executed flag so IsExecutedTutorialItem no longer reports it.
            if (!Singleton<BlackBoard>.Instance.cameFromGame)
            {
                var farestLvl = Singleton<DordaTo>.Instance.memoryCard.progression.
                FarthestLevelFinished(LEVEL_0_CHAPTER, "coreMemories");

                //Is a new game, wait for the tutorial finish
                if (farestLvl == 0)
                    yield break;

                if (Singleton<DordaTo>.Instance.memoryCard.tutorials.IsExecutedTutorialItem(WELCOME_TUTORIAL))
                    Singleton<DordaTo>.Instance.memoryCard.tutorials.RemoveExecutedTutorialItem(WELCOME_TUTORIAL);
            }

            (Singleton<WindowManager>.Instance.CurrentWindow.
                WindowViewConfigurator as DroidBayWindow).Minimalist();

            // Minimalist is applied to the window first. The galaxy and zoom calls must wait until
            // the scene manager reports the DroidBay loaded.
            while (!Singleton<DordaTo>.Instance.sceneManager.IsDroidBayLoaded)
            {
                yield return null;
            }

            Singleton<DroidBayFSM>.Instance.DisableGalaxyObject();
            Singleton<DroidBayFSM>.Instance.ZoomToPlanet();
        }

        /// <summary>
        /// Only runs in "2_DroidBay", not the FTUE variant. It waits for the DroidBay window and
        /// then disables its shards. LockUIGems and LockUILives follow the same pattern for gems
        /// and lives.
        /// </summary>
        private IEnumerator LockUIMemoryShard(FTUEProgressionTweak progressionTweak)
        {
            if(!sceneLoaded.Equals("2_DroidBay"))
                yield break;

            while (Singleton<WindowManager>.Instance.CurrentWindow == null || !(Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator is DroidBayWindow))
            {
                yield return null;
            }

            if (Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs("FTUE Tweak"))
                Debug.Log("FTUE Tweak: LockUIMemoryShard", Color.green, Debug.Priority.HIGH);

            (Singleton<WindowManager>.Instance.CurrentWindow.
                WindowViewConfigurator as DroidBayWindow).DisableShards();
        }

        private IEnumerator LockUIGems(FTUEProgressionTweak progressionTweak)
        {
            if (!sceneLoaded.Equals("2_DroidBay"))
                yield break;

            while (Singleton<WindowManager>.Instance.CurrentWindow == null || !(Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator is DroidBayWindow))
            {
                yield return null;
            }

            if (Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs("FTUE Tweak"))
                Debug.Log("FTUE Tweak: LockUIGems", Color.green, Debug.Priority.HIGH);

            (Singleton<WindowManager>.Instance.CurrentWindow.
                WindowViewConfigurator as DroidBayWindow).DisableGems();
        }

        private IEnumerator LockUILives(FTUEProgressionTweak progressionTweak)
        {
            if (!sceneLoaded.Equals("2_DroidBay"))
                yield break;

            while (Singleton<WindowManager>.Instance.CurrentWindow == null || !(Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator is DroidBayWindow))
            {
                yield return null;
            }

            if (Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs("FTUE Tweak"))
                Debug.Log("FTUE Tweak: LockUILives", Color.green, Debug.Priority.HIGH);

            (Singleton<WindowManager>.Instance.CurrentWindow.
                WindowViewConfigurator as DroidBayWindow).DisableLives();
        }

        /// <summary>
        /// Has no scene check, so it acts in whatever scene loaded. parameters[0] must be an
        /// integer string; for example "3" becomes TipsEnum value 3, and int.Parse throws on
        /// anything else. It is parsed once for the log and again for DisableTip.
        /// </summary>
        private IEnumerator LockTips(FTUEProgressionTweak progressionTweak)
        {
            if (Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs("FTUE Tweak"))
                Debug.Log("FTUE Tweak: LockTip: " + ((TipsController.TipsEnum)int.Parse(progressionTweak.parameters[0])).ToString(), Color.green, Debug.Priority.HIGH);

            Singleton<DordaTo>.Instance.tipsController.DisableTip((TipsController.TipsEnum)int.Parse(progressionTweak.parameters[0]));

            yield break;
        }

        /// <summary>
        /// Parameter layout: [0] path name, [1] integer node passed with [0] to
        /// LockEndNodePosition, [2] "yes" to require a win of the level in [3], and an optional [4]
        /// "yes" to lock map movement. For example, {"PathA","2","yes","1"} applies only right
        /// after winning level 1 and leaves movement free, since there is no fifth entry. At least
        /// three entries are always read.
        /// </summary>
        private IEnumerator LoadMapInSpecificNode(FTUEProgressionTweak progressionTweak)
        {
            if (!sceneLoaded.Equals("2_DroidBay"))
                yield break;

            if (progressionTweak.parameters[2].ToLower() == "yes")
            {
                if (!Singleton<BlackBoard>.Instance.isWin || 
                Singleton<BlackBoard>.Instance.LevelNumber != int.Parse(progressionTweak.parameters[3]))
                    yield break;
            }

            // The end node is locked before the map finishes loading, while the lockMove and
            // progression steps below run only after the load and only when the drawn path's name
            // equals parameters[0].
            Singleton<DroidBayFSM>.Instance.LockEndNodePosition(
                    progressionTweak.parameters[0],
                    int.Parse(progressionTweak.parameters[1])
            );

            while (!Singleton<DordaTo>.Instance.sceneManager.IsMapLoaded)
            {
                yield return null;
            }

            if (Singleton<MapFSM>.Instance.pathDrawer.name != progressionTweak.parameters[0])
                yield break;
            
            if (Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs("FTUE Tweak"))
                Debug.Log("FTUE Tweak: SpecificNode " + progressionTweak.parameters[1], Color.green, Debug.Priority.HIGH);

            if (progressionTweak.parameters.Length > 4 && progressionTweak.parameters[4].ToLower() == "yes")
            {
                Singleton<MapFSM>.Instance.animationMapState.lockMove = true;
            }

            Singleton<DordaTo>.Instance.memoryCard.progression.
                 AddOrUpdateProgression(LEVEL_0_CHAPTER, "coreMemories", 1, 1, 1000);
        }

        /// <summary>
        /// Waits for the map, stops unless the drawn path is named parameters[0], then logs
        /// parameters[1].
        /// </summary>
        private IEnumerator OverrideLevelPopup(FTUEProgressionTweak progressionTweak)
        {
            if (!sceneLoaded.Equals("2_DroidBay"))
                yield break;

            while (!Singleton<DordaTo>.Instance.sceneManager.IsMapLoaded)
            {
                yield return null;
            }

            if (Singleton<MapFSM>.Instance.pathDrawer.name != progressionTweak.parameters[0])
                yield break;

            if (Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs("FTUE Tweak"))
                Debug.Log("FTUE Tweak: OverrideLevelPopup " + progressionTweak.parameters[1], Color.green, Debug.Priority.HIGH);
        }

        private IEnumerator HideOffer(FTUEProgressionTweak progressionTweak)
        {
            if (!sceneLoaded.Equals("2_DroidBay"))
                yield break;
        }

        /// <summary>
        /// No scene or win checks. Once the map is loaded and the drawn path matches parameters[0],
        /// the whole tweak goes to SetCustomEnter, which reads its parameters.
        /// </summary>
        private IEnumerator CustomActionUnlockGate(FTUEProgressionTweak progressionTweak)
        {
            while (!Singleton<DordaTo>.Instance.sceneManager.IsMapLoaded)
            {
                yield return null;
            }

            if (Singleton<MapFSM>.Instance.pathDrawer.name != progressionTweak.parameters[0])
                yield break;

            Singleton<MapFSM>.Instance.SetCustomEnter(progressionTweak);
        }

        /// <summary>
        /// Uses a different layout from LoadMapInSpecificNode: [0] path name, [1] "yes" to require
        /// a win of level [3], [2] used only in the log, and an optional [4] "yes" to lock
        /// movement. The path check runs before the win check.
        /// </summary>
        private IEnumerator CustomActionEnterMapFSM(FTUEProgressionTweak progressionTweak)
        {
            while (!Singleton<DordaTo>.Instance.sceneManager.IsMapLoaded)
            {
                yield return null;
            }

            if (Singleton<MapFSM>.Instance.pathDrawer.name != progressionTweak.parameters[0])
                yield break;

            if (progressionTweak.parameters[1].ToLower() == "yes")
            {
                if (!Singleton<BlackBoard>.Instance.isWin || 
                Singleton<BlackBoard>.Instance.LevelNumber != int.Parse(progressionTweak.parameters[3]))
                    yield break;
            }

            if (progressionTweak.parameters.Length > 4 && progressionTweak.parameters[4].ToLower() == "yes")
            {
                Singleton<MapFSM>.Instance.animationMapState.lockMove = true;
            }

            if (Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs("FTUE Tweak"))
                Debug.Log("FTUE Tweak: CustomActionEnterMapFSM " + progressionTweak.parameters[2], Color.green, Debug.Priority.HIGH);

            Singleton<MapFSM>.Instance.SetCustomEnter(progressionTweak);
        }

        /// <summary>
        /// Acts in both DroidBay scenes, the same as LockBasicUIDroidBay. In any other scene the
        /// coroutine ends without yielding.
        /// </summary>
        private IEnumerator HideAlbumButton(FTUEProgressionTweak progressionTweak)
        {
            if (sceneLoaded == "2_DroidBay" || sceneLoaded == "2_DroidBay_FTUE")
            {
                while (Singleton<WindowManager>.Instance.CurrentWindow == null || !(Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator is DroidBayWindow))
                {
                    yield return null;
                }

                if (Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs("FTUE Tweak"))
                    Debug.Log("FTUE Tweak: HideAlbumButton", Color.green, Debug.Priority.HIGH);

                (Singleton<WindowManager>.Instance.CurrentWindow.
                    WindowViewConfigurator as DroidBayWindow).DisableAlbum();
            }
        }

        /// <summary>
        /// Each filter that fails ends the coroutine silently. The drawn path must be named
        /// validationData.chapterName, and the BlackBoard level must equal
        /// validationData.levelNumber, which is 1-based here.
        /// </summary>
        private IEnumerator SendAudioEvent(FTUEProgressionTweak progressionTweak)
        {
            if (!sceneLoaded.Equals("2_DroidBay"))
                yield break;

            while (!Singleton<DordaTo>.Instance.sceneManager.IsMapLoaded)
            {
                yield return null;
            }

            if (Singleton<MapFSM>.Instance.pathDrawer.name != progressionTweak.validationData.chapterName)
                yield break;

            if (Singleton<BlackBoard>.Instance.LevelNumber != progressionTweak.validationData.levelNumber)
                yield break;

            // "win" requires isWin and "lose" requires its absence. Any other non-empty text
            // applies no filter, and with fewer than three parameters the check is skipped.
            string winParam = progressionTweak.parameters.Length >= 3 ? progressionTweak.parameters[2] : string.Empty;
            if (!string.IsNullOrEmpty(winParam))
            {
                if ((winParam.Equals("win") && !Singleton<BlackBoard>.Instance.isWin)
                    || (winParam.Equals("lose") && Singleton<BlackBoard>.Instance.isWin))
                    yield break;
            }

            // Uses the same three-entry threshold as the win filter, so with only two parameters
            // parameters[1] is never compared. Otherwise it must equal the saved stars for that
            // level, read at index levelNumber - 1. For example, {"evt","3","win"} plays only
            // after a win that leaves the stored star count at 3.
            string starParam = progressionTweak.parameters.Length >= 3 ? progressionTweak.parameters[1] : string.Empty;
            if (!string.IsNullOrEmpty(starParam))
            {
                LevelSlot levelData =
                Singleton<DordaTo>.Instance.memoryCard.progression.
                GetLevelInfo(progressionTweak.validationData.chapterName,
                "coreMemories", progressionTweak.validationData.levelNumber - 1);

                if (!int.Parse(starParam).Equals(levelData.stars))
                    yield break;
            }

            if (Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs("FTUE Tweak"))
                Debug.Log("FTUE Tweak: SendAudioEvent " + progressionTweak.parameters[1], Color.green, Debug.Priority.HIGH);

            string audioEvent = progressionTweak.parameters[0];
            AudioEventsBroadcaster.SendAudioEvent(audioEvent, MasterSoundManager.EventOption.PLAY);
        }

        /// <summary>
        /// Applies the same path, level, win and star filters as SendAudioEvent. The difference is
        /// that it plays parameters[0] through the voice-over manager, and only when that entry is
        /// non-empty.
        /// </summary>
        private IEnumerator SendVOAudioEvent(FTUEProgressionTweak progressionTweak)
        {
            if (!sceneLoaded.Equals("2_DroidBay"))
                yield break;

            while (!Singleton<DordaTo>.Instance.sceneManager.IsMapLoaded)
            {
                yield return null;
            }

            if (Singleton<MapFSM>.Instance.pathDrawer.name != progressionTweak.validationData.chapterName)
                yield break;
            
            if (Singleton<BlackBoard>.Instance.LevelNumber != progressionTweak.validationData.levelNumber)
                yield break;
            
            string winParam = progressionTweak.parameters.Length >= 3 ? progressionTweak.parameters[2] : string.Empty;
            if (!string.IsNullOrEmpty(winParam))
            {
                if ((winParam.Equals("win") && !Singleton<BlackBoard>.Instance.isWin)
                    || (winParam.Equals("lose") && Singleton<BlackBoard>.Instance.isWin))
                    yield break;
            }

            string starParam = progressionTweak.parameters.Length >= 3 ? progressionTweak.parameters[1] : string.Empty;
            if (!string.IsNullOrEmpty(starParam))
            {
                LevelSlot levelData =
                Singleton<DordaTo>.Instance.memoryCard.progression.
                GetLevelInfo(progressionTweak.validationData.chapterName,
                "coreMemories", progressionTweak.validationData.levelNumber - 1);

                if (!int.Parse(starParam).Equals(levelData.stars))
                    yield break;
            }

            if (Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs("FTUE Tweak"))
                Debug.Log("FTUE Tweak: SendVOAudioEvent " + progressionTweak.parameters[1], Color.green, Debug.Priority.HIGH);

            string audioEvent = progressionTweak.parameters[0];
            if(!string.IsNullOrEmpty(audioEvent))
            Singleton<DordaTo>.Instance.c3POAudiosManager.PlayVO(audioEvent);
        }
    }
}
