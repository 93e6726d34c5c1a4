/*
 * Runs the end of a won game as a state machine state: it waits for registered pre-free-fall
 * actions, starts the free fall, and when that finishes records the win, progression and rewards.
 * Enter subscribes to Match3Logic.OnFreeFallFinished and starts a coroutine on the owning
 * GameFlowLogic. BeforeFreeFall launches the queued actions and moves to free fall once all report
 * done. DisableFreeFall skips the free fall and calls the finish handler itself after a delay.
 * OverrideStars, DisableFreeFall and AddActionBeforeFreeFall set state read later, so they belong
 * before Enter.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using ElmeNex.Core.Utils;
using static ElmeNex.StatesMachine.FSM;
using ObnoNex.blackBoard;
using Core.Json.Levels;




namespace ObnoNex.Game.Match3Engine.GameFlow
{
    [System.Serializable]
    public class EndingGameState : FSMState
    {
        #region FIELDS

        GameFlowLogic myOwner;
        List<GameFlowLogic.GameFlowAction> actionsBeforeFreeFall;
        List<bool> actionsBeforeFreeFallFinished;
        bool overrideStars;
        int newStars;
        bool disableFreeFall;
        float delayedTimeforFreeFallDisabled;
        #endregion

        #region PROPERTIES

        /// <summary>
        /// Both lists are created on first access, and AddActionBeforeFreeFall grows them together,
        /// with one false flag per action.
        /// </summary>
        public List<GameFlowLogic.GameFlowAction> ActionsBeforeFreeFall { get { return actionsBeforeFreeFall ?? (actionsBeforeFreeFall = new List<GameFlowLogic.GameFlowAction>()); } }
        public List<bool> ActionsBeforeFreeFallFinished { get { return actionsBeforeFreeFallFinished ?? (actionsBeforeFreeFallFinished = new List<bool>()); } }

        #endregion

        #region INTERFACE IMPLEMENTATIONS

        public override void Init()
        {
            base.Init();

            // The owner is expected to be a GameFlowLogic, because Enter and OnDestroy use it to
            // run and stop coroutines.
            myOwner = owner as GameFlowLogic;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            Match3Logic.OnFreeFallFinished += HandleOnFreeFallFinished;
            if (disableFreeFall)
                myOwner.StartCoroutine(DisableFreeFall());
            else
                myOwner.StartCoroutine(BeforeFreeFall());
        }

        public override void Exit(FSMState _nextState)
        {
            base.Exit(_nextState);

            OnDestroy();
        }

        public override void OnDestroy()
        {
            Match3Logic.OnFreeFallFinished -= HandleOnFreeFallFinished;
            // Stops every coroutine on the owner, not only the ones this state started.
            myOwner.StopAllCoroutines();
            base.OnDestroy();
        }


        #endregion


        #region METHODS

        /// <summary>
        /// The stored stars replace the computed ones when progression is saved. wasAlreadyComplete
        /// and the score logic still use the computed value.
        /// </summary>
        public void OverrideStars(int stars)
        {
            overrideStars = true;
            newStars = stars;
        }

        public void DisableFreeFall(float delayedTime)
        {
            disableFreeFall = true;
            delayedTimeforFreeFallDisabled = delayedTime;
        }

        /// <summary>
        /// Calls the win handler directly instead of waiting for the free-fall event, then tells
        /// the UI about both the win and the end of free fall.
        /// </summary>
        IEnumerator DisableFreeFall()
        {
            yield return new WaitForSeconds(delayedTimeforFreeFallDisabled);
            HandleOnFreeFallFinished();
            Singleton<SWGame>.Instance.UI.HandleOnWinGame();
            Singleton<SWGame>.Instance.UI.HandleOnFreeFallFinished();
        }
        public void AddActionBeforeFreeFall(GameFlowLogic.GameFlowAction action)
        {
            ActionsBeforeFreeFall.Add(action);
            ActionsBeforeFreeFallFinished.Add(false);
        }

        IEnumerator BeforeFreeFall()
        {
            // Actions added before the end of the frame in which Enter ran are still included.
            yield return new WaitForEndOfFrame();

            myOwner.ShowLog("ACTIONS BEFORE FREE FALL");

            if (ActionsBeforeFreeFall.Count == 0)
            {
                Singleton<Match3Manager>.Instance.logic.ChangeStateToFreeFall(null);
            }
            else
            {
                LaunchActionsBeforeFreeFall();
            }
        }

        /// <summary>
        /// An action that returns true has finished at once and is counted here. One that returns
        /// false is expected to call FinishOneActionBeforeFreeFall itself when it is done.
        /// </summary>
        private void LaunchActionsBeforeFreeFall()
        {
            foreach (GameFlowLogic.GameFlowAction action in ActionsBeforeFreeFall)
            {
                if (action())
                {
                    FinishOneActionBeforeFreeFall();
                }
            }
        }

        /// <summary>
        /// Removes one pending flag per call, and the call that empties the list moves the match
        /// logic to free fall. Example: with three actions where two return true at launch, one
        /// flag remains, and the third action's later call triggers free fall. When no flags are
        /// left, a call does nothing.
        /// </summary>
        public void FinishOneActionBeforeFreeFall()
        {
            for (int i = 0; i < ActionsBeforeFreeFallFinished.Count; i++)
            {
                if (!ActionsBeforeFreeFallFinished[i])
                {
                    ActionsBeforeFreeFallFinished.RemoveAt(i);
                    if (ActionsBeforeFreeFallFinished.Count == 0)
                    {
                        Singleton<Match3Manager>.Instance.logic.ChangeStateToFreeFall(null);
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }

        #endregion


        #region HANDLERS

        void HandleOnFreeFallFinished()
        {
            // isWin is set before progression is saved. Rewards are sent only when the level was
            // not already complete at two stars.
            Singleton<BlackBoard>.Instance.isWin = true;
            bool wasAlreadyComplete;
            SaveProgression(out wasAlreadyComplete);
            if (!wasAlreadyComplete)
                SaveRewards();
            Singleton<ObnoNex.AppManager.DordaTo>.Instance.healthController.RecoverLife();
            
            if (Singleton<SWGame>.Instance.haveHideBoardAfterFreeFall)
            {
                float hideDelay = 0.0f;
                float hideTime = 1f;
                Singleton<Match3Manager>.Instance.logic.ChangeStateToHideBoard(hideDelay, hideTime);
            }
        }

        private void SaveProgression(out bool wasAlreadyComplete)
        {
            string mapName = Singleton<BlackBoard>.Instance.chapterName;
            string category = "coreMemories";
            // levelNumber is one less than the blackboard's LevelNumber, and it is the index used
            // for every progression lookup and save.
            int levelNumber = Singleton<BlackBoard>.Instance.LevelNumber - 1;
            int newStars;
            int score = Singleton<Match3Manager>.Instance.scoreSystem.Score;
            Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.user.AddWin();
            wasAlreadyComplete = false;
            // A level past the farthest finished one gets its first stars: 2 for a single-tier
            // level, otherwise 1. A replay adds one to the stored stars. Example: stored 1 gives
            // 2; stored 2 gives 3, which is capped below.
            if (levelNumber > Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.progression.FarthestLevelFinished(mapName, category))
            {
                newStars = Singleton<BlackBoard>.Instance.Level.isOnlyOneTier ? 2 : 1;
            }
            else
            {
                newStars = Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.progression.GetLevelInfo(mapName, category, levelNumber).stars + 1;
            }
            // Going over 2 means the level was already complete, so stars stay at 2 and the saved
            // score is the better of this run and the stored best.
            if (newStars > 2)
            {
                newStars = 2;
                wasAlreadyComplete = true;
                Singleton<BlackBoard>.Instance.wasAlreadyCompleted = true;
                int bestScore = Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.progression.GetLevelInfo(mapName, category, levelNumber).score;
                if (score < bestScore)
                {
                    score = bestScore;
                }
            }
            int progressionToUnlockNextTier = Singleton<ObnoNex.AppManager.DordaTo>.Instance.configuration.progression.GetNodeCount(mapName);
            // This uses the unshifted LevelNumber. Reaching the chapter's node count unlocks the
            // next chapter, if one is named.
            if (Singleton<BlackBoard>.Instance.LevelNumber >= progressionToUnlockNextTier)
            {
                string nextChapterUnlocked = Singleton<ObnoNex.AppManager.DordaTo>.Instance.configuration.progression.GetChapterInfo(mapName).nextChapter;
                if (!string.IsNullOrEmpty(nextChapterUnlocked))
                {
                    Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.progression.LockProgression(nextChapterUnlocked, category, false);
                }

            }
            Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.progression.AddOrUpdateProgression(mapName, category, levelNumber, overrideStars ? this.newStars : newStars, score);
        }

        private void SaveRewards()
        {
            Level currentLevel = Singleton<BlackBoard>.Instance.Level;
            List<ObnoNex.RewardsSystem.Reward> currentRewards = null;
            // Normal uses tier1 rewards and Expert uses tier2. The loop below needs one of these
            // two so that currentRewards is set.
            switch (Singleton<BlackBoard>.Instance.Difficulty)
            {
                case ObnoNex.blackBoard.BlackBoard.DifficultEnum.Normal:
                    currentRewards = currentLevel.tier1;
                    break;
                case ObnoNex.blackBoard.BlackBoard.DifficultEnum.Expert:
                    currentRewards = currentLevel.tier2;
                    break;
            }
            foreach (ObnoNex.RewardsSystem.Reward reward in currentRewards)
            {
                reward.chapterName = Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.user.GetCurrentMap();
                Singleton<ObnoNex.AppManager.DordaTo>.Instance.rewardController.SendRewardToInbox(reward, Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.user.GetCurrentMap());
            }
        }

        #endregion
    }
}
