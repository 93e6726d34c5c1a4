/*
 * Matches FTUE custom-action keys from MapFSM to the UnityEvents configured in customActions, and
 * handles each key at most once per listener. Gate-unlock actions are queued with their level
 * number. Other actions run at once, or go to flowManagerController when the tweak blocks map
 * flow. When a gate opens, the queued actions for that level wait until the camera's auto-move
 * ends. They then run one at a time, each waiting until OnActionCompleted is raised with its key,
 * and finally the gate's level info opens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using ElmeNex.Core.Utils;
using ObnoNex.FTUESystem;
using Core.Json;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.UI.Windows;
using ObnoNex.AppManager;

namespace ObnoNex.Maps
{
    public class CustomActionEnterMapListener : MonoBehaviour
    {
        /// <summary>
        /// Pairs a key, compared case-insensitively, with the event to invoke for it.
        /// </summary>
        [System.Serializable]
        public struct CustomActionEnterMap
        {
            public string custom_action_key;
            public UnityEvent unityEvent;
        }

        /// <summary>
        /// A gate-unlock action, kept with the level number it belongs to until that gate opens.
        /// </summary>
        public class ParActionLevelNumber
        {
            public CustomActionEnterMap customAction;
            public int levelNumber;

            public ParActionLevelNumber(CustomActionEnterMap _customAction, int _levelNumber)
            {
                customAction = _customAction;
                levelNumber = _levelNumber;
            }
        }

        private List<CustomActionEnterMap> programmedUnlockGateActions;

        /// <summary>
        /// Created on first access, so callers never get a null list.
        /// </summary>
        public List<CustomActionEnterMap> ProgrammedUnlockGateActions
        {
            get
            {
                if(programmedUnlockGateActions == null)
                {
                    programmedUnlockGateActions = new List<CustomActionEnterMap>();
                }

                return programmedUnlockGateActions;
            }
        }

        public List<CustomActionEnterMap> customActions;

        private List<ParActionLevelNumber> customUnlockGateActions;
        /// <summary>
        /// Lowercased keys already handled; a key seen again is ignored.
        /// </summary>
        private List<string> listenedCustomActions;

        private string currentActionKey = string.Empty;

        /// <summary>
        /// Static, so actors and scene directors can report completion without a reference to this
        /// listener; subscribers compare the key themselves.
        /// </summary>
        public static Action<string> OnActionCompleted;
        private int gateOpened;

        bool currenActionCompleted;

        void Awake()
        {
            customUnlockGateActions = new List<ParActionLevelNumber>();
            listenedCustomActions = new List<string>();

            MapFSM.OnCustomEnter += MapFSM_OnCustomEnter;
            HeroicMemoryInfoPopUpWindowView.OnGateOpened += HandleOnGateOpened;
        }

        private void HandleOnGateOpened(string chapter, string coreMemoryKey, int levelIndex)
        {
            // Queued actions from an earlier gate are dropped before this gate's actions are
            // collected.
            ProgrammedUnlockGateActions.Clear();

            //Acciones programadas para cuando el grupo de niveles se desbloquee
            foreach(ParActionLevelNumber _par in customUnlockGateActions)
            {
                // Level numbers are one higher than the index: an action queued for level 5 runs
                // when index 4 opens.
                if(_par.levelNumber - 1 == levelIndex)
                {
                    ProgrammedUnlockGateActions.Add(_par.customAction);
                }
            }

            gateOpened = levelIndex;

            Debug.Log("PROGRAMMED EVENTS " + ProgrammedUnlockGateActions.Count + "for level index " + levelIndex);
            // The actions are held back until the camera's automatic move ends.
            MovePathCameraBehaviour.OnAutoMovingEnded += HandleOnAutoMovingEnded;
        }

        private void MapFSM_OnCustomEnter(FTUEProgressionTweak _action)
        {
            if (_action.progressionCondition == ProgressionFTUE.FTUEProgressionCondition.CustomActionUnlockGate)
            {
                foreach (CustomActionEnterMap _map in customActions)
                {
                    // parameters[2] carries the key to match.
                    if (_action.parameters[2].ToLower() == _map.custom_action_key.ToLower() && !listenedCustomActions.Contains(_map.custom_action_key.ToLower()))
                    {
                        listenedCustomActions.Add(_action.parameters[2].ToLower());
                        customUnlockGateActions.Add(new ParActionLevelNumber(_map, _action.validationData.levelNumber));

                        Debug.Log("<color=orange>MapFSM_OnCustomEnter LISTED Unlock Gate: " + _action.parameters[2] + "</color>");
                    }
                }
            }
            else
            {
                foreach (CustomActionEnterMap _map in customActions)
                {
                    if (_action.parameters[2].ToLower() == _map.custom_action_key.ToLower() && !listenedCustomActions.Contains(_map.custom_action_key.ToLower()))
                    {
                        listenedCustomActions.Add(_map.custom_action_key.ToLower());

                        if (_action.blockMapFlow)
                        {
                            // Blocking actions are handed to flowManagerController instead of
                            // being invoked here.
                            Singleton<DordaTo>.Instance.flowManagerController.AddCustomAction(_map);
                        }
                        else
                        {
                            _map.unityEvent.Invoke();
                        }

                        Debug.Log("<color=orange>MapFSM_OnCustomEnter " + _map.custom_action_key + "</color>");
                    }
                }
            }
        }

        public static void CallOnActionCompleted(string key)
        {
            OnActionCompleted?.Invoke(key);
        }

        void OnDestroy()
        {
            MapFSM.OnCustomEnter -= MapFSM_OnCustomEnter;
            HeroicMemoryInfoPopUpWindowView.OnGateOpened -= HandleOnGateOpened;
        }

        private void HandleOnAutoMovingEnded(bool notAutoMoving)
        {
            // Unsubscribing first makes this run once per subscription.
            MovePathCameraBehaviour.OnAutoMovingEnded -= HandleOnAutoMovingEnded;

            // Reads the list through the MapFSM singleton's listener and clears it afterwards. It
            // then opens the level info for the gate index saved in HandleOnGateOpened.
            StartCoroutine(PlayProgrammedEvents(Singleton<MapFSM>.Instance.customActionEnterMapListener.ProgrammedUnlockGateActions, () =>
            {
                Singleton<MapFSM>.Instance.customActionEnterMapListener.ProgrammedUnlockGateActions.Clear();

                Singleton<MapFSM>.Instance.pathDrawer.GetBaseFromLevelIndex(gateOpened).OpenButtonLevelInfo();
            }));
        }

        private IEnumerator PlayProgrammedEvents(List<CustomActionEnterMap> _actions, Action _lastAction)
        {
            foreach (CustomActionEnterMap mapAction in _actions)
            {
                currentActionKey = mapAction.custom_action_key;
                currenActionCompleted = false;

                // Subscribing before invoking catches a completion raised synchronously from
                // inside the event.
                OnActionCompleted += OnCustomActionCompleted;
                mapAction.unityEvent.Invoke();

                // Each action holds the sequence until its own key is reported; with an empty
                // list, the final action runs at once.
                yield return new WaitUntil(() => currenActionCompleted);
            }

            _lastAction?.Invoke();
        }

        private void OnCustomActionCompleted(string _actionKey)
        {
            // Completions reported for other keys are ignored.
            if(_actionKey == currentActionKey)
            {
                currenActionCompleted = true;
            }
        }
    }
}
