/*
 * Decides what the map does after the scan, using the blackboard values AnimationMapState cached
 * on Enter. After a won game on the farthest level, it unlocks the next level button, may animate
 * the path, and auto-moves the camera there; a won non-farthest level goes through a mission check
 * instead. The branches end in EndMoving, either directly or from the camera's auto-move-ended
 * event; EndMoving clears the blackboard win flags and lets the state call CheckSteps. When the
 * path line animation ends, a delayed coroutine shows the rating prompt or opens the next level's
 * info, unless tutorials, missions or popups are active.
 */
using System.Collections;
using System.Collections.Generic;
using Core;
using Core.Json;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.DroidBay;
using ObnoNex.Maps.Bases;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.UI.Windows;
using ObnoNex.Missions.Data;
using UnityEngine;

namespace ObnoNex.Maps.MapStates
{
    public class MovingAndProgression
    {
        /// <summary>
        /// Back-reference used to read the cached flags and set movingWasFinished.
        /// </summary>
        private AnimationMapState state;
        private MapFSM myOwner;
        /// <summary>
        /// Shared between UpdateLevelButton and MoveToNextBase; in the branch past the last node it
        /// still holds what UpdateLevelButton or an earlier call assigned.
        /// </summary>
        private AbstractLevelButton levelButton;
        /// <summary>
        /// Kept in a field because ManageRate runs later and opens this level's info.
        /// </summary>
        private int next_level_index;
        /// <summary>
        /// Reset on each MoveToNextBase and set from the auto-move event; ManageRate skips all
        /// popups when it is true.
        /// </summary>
        private bool isForced = false;
        private Coroutine moveToHeroicLevelAfterMissionProcessCor;
        private string missionId;
        
        public MovingAndProgression(AnimationMapState state, MapFSM myOwner)
        {
            this.state = state;
            this.myOwner = myOwner;
        }



        public void MoveToNextBase() 
        {
            isForced = false;
            UpdateLevelButton();
            
            // Came from game, won and farthest leads to the progression branch; came from game and
            // won but not farthest leads to GoToNextHeroic; anything else ends at once. For
            // example, a loss (isWin false) goes straight to EndMoving.
            if(!state.cameFromGameBlackBoardCached || !state.isWinBlackboardCached || !state.isFarthestLevelBlackBoardCached) 
            {
                if(!state.isFarthestLevelBlackBoardCached && state.cameFromGameBlackBoardCached && state.isWinBlackboardCached)
                {
                    GoToNextHeroic();
                }
                else
                {
                    EndMoving();
                }
            }
            else 
            {
                bool has_next_option = false;
                int has_next_index = 0;
                // When has_next_option comes back true, the level info opens and moving ends
                // without a camera move.
                next_level_index = Singleton<DordaTo>.Instance.memoryCard.progression.GetNextLevelFromChapter(myOwner.pathDrawer.name, out has_next_option, out has_next_index);
                if (has_next_option)
                {
                    CheckAndOpenLevelInfo(next_level_index);
                    EndMoving();
                }
                else
                {
                    // Subscribed before any StartAutoMove so the end event cannot be missed;
                    // EndMoving removes it in the branches that never move.
                    MovePathCameraBehaviour.OnAutoMovingEnded += HandleOnAutoMovingEnded;
                    // Example: with 10 nodes, index 9 still has a button, while index 10 falls
                    // through to the coming-soon branch.
                    if (next_level_index < Singleton<DordaTo>.Instance.configuration.progression.GetNodeCount(myOwner.pathDrawer.name))
                    {
                        levelButton = myOwner.pathDrawer.GetBaseFromLevelIndex(next_level_index);
                        levelButton.setUnlockedWithoutAnimation();
                          
                        // The cached level number is 1-based, so level 5 maps to index 4; when the
                        // next index equals the played level's index, no line animation runs, and
                        // PathDrawer_OnUpdatingEnded and ManageRate never fire.
                        if (next_level_index != (state.levelNumberBlackBoardCached - 1))
                        {
                            PathDrawer.OnUpdatingEnded += PathDrawer_OnUpdatingEnded;
                            //Lines set up
                            myOwner.pathDrawer.InitLineAnimation();
                        }
                        
                        levelButton.IsActive = true;
                         
                         if (state.lockAutoMove) 
                         {
                               
                             EndMoving();
                         }
                         else 
                         {
                             // The camera distance for the target node comes from the progression
                             // configuration.
                             myOwner.moveCameraBehaviour.StartAutoMove(Singleton<DordaTo>.Instance.configuration.progression.GetNodeDistance(myOwner.pathDrawer.name, next_level_index),1);
                         }
                    }
                    else
                    {
                        // Here levelButton is the one from UpdateLevelButton or an earlier call,
                        // not a button for next_level_index.
                        levelButton.IsActive = true;
                        ManageComingSoonPopUpOpening();
                        EndMoving();
                    }
                }
            }
        }

        private void UpdateLevelButton()
        {
            if (state.isWinBlackboardCached)
            {
                // Converts the 1-based level number to an index; the second SetNumberOfStars
                // argument is true only when the level had not been completed before this win.
                levelButton = myOwner.pathDrawer.GetBaseFromLevelIndex(state.levelNumberBlackBoardCached - 1);
                levelButton.SetNumberOfStars(Singleton<DordaTo>.Instance.memoryCard.progression.GetLevelInfo(
                                                                   Singleton<BlackBoard>.Instance.chapterName,
                                                                   "coreMemories", 
                                                                   state.levelNumberBlackBoardCached - 1).stars,
                                             !state.wasAlreadyCompletedBlackBoardCached);
            }
        }

        #region ON COMMAND EVENTS
        public void HandleOnAutoMovingEnded(bool isForced)
        {
            // One-shot: removed first so a later auto-move doesn't end this flow again.
            MovePathCameraBehaviour.OnAutoMovingEnded -= HandleOnAutoMovingEnded;
            this.isForced = isForced;
            
            // Returning here skips EndMoving, so movingWasFinished stays false and the state does
            // not advance.
            if(myOwner.pathDrawer == null) 
            {
                return;
            }
            
            EndMoving();
        }

        public void PathDrawer_OnUpdatingEnded()
        {
            // One-shot like the auto-move handler; the rating or popup decision is deferred to a
            // coroutine on the owner.
            PathDrawer.OnUpdatingEnded -= PathDrawer_OnUpdatingEnded;
            myOwner.StartCoroutine(ManageRate());
        }


        private void EndMoving()
        {
            MovePathCameraBehaviour.OnAutoMovingEnded -= HandleOnAutoMovingEnded;
            // Only the blackboard is cleared; the cached copies on the state keep their entry
            // values for later decisions.
            Singleton<BlackBoard>.Instance.isWin = false;
            Singleton<BlackBoard>.Instance.cameFromGame = false;
            
            state.movingWasFinished = true;
            state.CheckSteps();
        }
        
        private IEnumerator ManageRate()
        {
            // Waits one second after the path lines finish before deciding.
            yield return new WaitForSeconds(1);
            if (!isForced)
            {
                // The rating prompt is considered only when no tutorial, mission work or popup is
                // active; otherwise CheckAndOpenLevelInfo runs, which rechecks the tutorial and
                // mission conditions itself.
                if (!IsRunningTutorial() && 
                    !HasMissionsToProcess() &&
                    !IsRunningMissionProccess() &&
                    Singleton<WindowManager>.Instance.CurrentPopup == null)
                {
                    // After a win, the rating prompt takes precedence over the level info when
                    // AppRater reports it is time.
                    if (AppRater.IsTimeToShowRate() && state.isWinBlackboardCached)
                    {
                        AppRater.ShowRate();   
                    }
                    else
                    {
                        CheckAndOpenLevelInfo(next_level_index);
                    }
                }
                else
                {
                    CheckAndOpenLevelInfo(next_level_index);
                }
            }
            
            yield return null;
        }

        private IEnumerator ManageOpenLevelInfo(int next_level_index)
        {
            if (!IsRunningTutorial() && !IsRunningMissionProccess())
            {
                if (!state.lockAutoMove)
                {
                    AbstractLevelButton levelButton = myOwner.pathDrawer.GetBaseFromLevelIndex(next_level_index);
                    if (levelButton != null && !IsRunningTutorial() && !IsRunningMissionProccess())
                    {
                        yield return new WaitForSeconds(1);
                        if (!IsRunningMissionProccess())
                        {
                            levelButton.OpenButtonLevelInfo();   
                        }

                        while (IsRunningMissionProccess())
                        {
                            yield return null;
                        }
                        levelButton.OpenButtonLevelInfo();   
                    }
                }
            }
        }

        private void CheckAndOpenLevelInfo(int next_level_index)
        {
            // All three must be clear, and lockAutoMove also suppresses the popup.
            if (!IsRunningTutorial() && !HasMissionsToProcess() && !IsRunningMissionProccess())
            {
                if (!state.lockAutoMove)
                {
                    AbstractLevelButton levelButton = myOwner.pathDrawer.GetBaseFromLevelIndex(next_level_index);
                    levelButton.OpenButtonLevelInfo();
                }
            }
        }
        
        private bool IsRunningTutorial()
        {
            // A tutorial counts as not running when the singleton or its tutorials manager is
            // absent.
            if (Singleton<DordaTo>.IsInstanceValid)
            {
                TutorialsManager tutorialsManager = Singleton<DordaTo>.Instance.tutorialsManager;
                if (tutorialsManager == null)
                {
                    return false;
                }
                return tutorialsManager.IsPlayingTutorial();
            }
            return false;
        }

        private bool HasMissionsToProcess()
        {
            return Singleton<DordaTo>.Instance.missionsManager.HasMapMissionsToShow;
        }

        private bool IsRunningMissionProccess()
        {
            return Singleton<DordaTo>.Instance.missionsManager.IsRunningMissionProcess();
        }
        #endregion
        

        #region COMING SOON

        public void ManageComingSoonPopUpOpening()
        {
            if (IsTimeToShowComingSoon())
            {
                OpenComingSoon();
            }
        }
        
        private bool IsTimeToShowComingSoon()
        {
            // Any missing link in the configuration chain disables the popup.
            if (state == null || !Singleton<DordaTo>.IsInstanceValid ||
                Singleton<DordaTo>.Instance.configuration == null ||
                Singleton<DordaTo>.Instance.configuration.settings == null ||
                Singleton<DordaTo>.Instance.configuration.settings.ComingSoon == null)
            {
                return false;
            }
            
            ComingSoonSettings comingSoonSettings = Singleton<DordaTo>.Instance.configuration.settings.ComingSoon;
            string chapterName = comingSoonSettings.chapterName;
            int levelNumber = comingSoonSettings.levelNumber;
            if (string.IsNullOrEmpty(chapterName))
            {
                return false;
            }

            bool show = false;
            var levelBlackboard = state.levelNumberBlackBoardCached;
            var isWinnBlackboard = state.isWinBlackboardCached;
            var cameFromGameBlackboard = state.cameFromGameBlackBoardCached;
            var chapterBlackboard = Singleton<BlackBoard>.Instance.chapterName;
            var levelCount = Singleton<DordaTo>.Instance.configuration.progression.GetNodeCount(myOwner.pathDrawer.name);
            // Out-of-range values mean the last level: for example, with 12 nodes a configured -1
            // becomes 12, so the popup shows after winning level 12 of that chapter.
            if (levelNumber < 0 || levelNumber > levelCount)
            {
                levelNumber = levelCount;
            }
            // Requires a win from a game in the configured chapter, on exactly that 1-based level
            // number.
            if (isWinnBlackboard && cameFromGameBlackboard && chapterBlackboard == chapterName
                && levelBlackboard == levelNumber)
            {
                show = true;
            } 
            else
            {
                show = false;
            }

            return show;
        }

        private void OpenComingSoon()
        {
            Singleton<WindowManager>.Instance.NavigateTo(WindowId.ComingSoonPopup, null,
                NavigationActionPriority.ExecuteIfReady);
        }
        #endregion
        
        #region HEROICS
        private void GoToNextHeroic() 
        {
            //validate if the heroic is waiting for completition through missions
            bool wasCompleted = false;
            int currentMissionMaxLevel = 0;
            // Only the returned index is used; both out values are discarded.
            next_level_index = Singleton<DordaTo>.Instance.memoryCard.progression.GetNextLevelFromChapter(myOwner.pathDrawer.name, out wasCompleted, out currentMissionMaxLevel);

            foreach (CharacterLevelMissionData levelMissionData in Singleton<DordaTo>.Instance.missionsManager.GetCurrentMapActiveMissions())
            {
                var levelNumbersToGo = levelMissionData.GetLevelNumbersToGo();
                // Matches a mission that targets exactly one level equal to the next level in
                // 1-based form; for example, next index 6 matches a mission whose only level is 7,
                // and the loop stops at the first match.
                if (levelNumbersToGo.Count == 1 && levelNumbersToGo[0] == (next_level_index + 1))
                {
                    missionId = levelMissionData.id;
                    Singleton<DordaTo>.Instance.missionsManager.newPulsatingMissionId = missionId;
                    Singleton<DordaTo>.Instance.missionsManager.ExecuteMapMissionsProcess(false);
                    break;
                }
            }
            // Moving ends whether or not a mission matched.
            EndMoving();
        }

        private void CheckOtherHeroics()
        {
        }

        private void OpenHeroicLevelInfoPopup(KeyValuePair<string, SaveGame.Slots.GateWithSkipSlot> first) 
        {
            System.Collections.Generic.List<object> viewData = new System.Collections.Generic.List<object>();
            
            HeroicMemoryConfiguration gateData = new HeroicMemoryConfiguration();
            gateData.chapterName = first.Key;
            gateData.progressionName = "coreMemories";
            gateData.keysToUnlock = Singleton<DordaTo>.Instance.paymentsManager.GetSoftGateCost(first.Key, first.Value.levelIndex);
            // The slot's levelIndex is 0-based; the popup gets the 1-based number.
            gateData.levelNumber = first.Value.levelIndex + 1;
            gateData.disableClosing = false;
            gateData.canBuyWithHardCoins = true;
            gateData.isFromOtherChapter = true;
            
            viewData.Add(gateData); 
        
            WindowViewConfiguration windowViewConfiguration = new WindowViewConfiguration(viewData);
            Singleton<WindowManager>.Instance.NavigateTo(WindowId.HeroicMemoryInfoPopup, windowViewConfiguration, NavigationActionPriority.ExecuteWhenReady);
        }
        #endregion
    }
}
