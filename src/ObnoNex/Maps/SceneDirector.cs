/*
 * Runs a timed cinematic from a list of actions each time the object is enabled. Every action gets
 * its own coroutine, which waits its timeline seconds from the enable. It then dispatches on its
 * ActionOptions value: actor calls, camera look-at or shake, opening a level screen, toggling a
 * GameObject, or reporting completion with the scene key. Disabling stops every pending action,
 * and enabling again restarts the whole list from zero.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.UI.Windows;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObnoNex.Maps
{
    public class SceneDirector : MonoBehaviour
    {
        public enum ActionOptions
        {
            None,
            ActivateActor,
            DeactivateActor,
            SendTrigger,
            SendMessage,
            OpenLevelScreen,
            ActionCompleted,
            CameraLookAt,
            SetActive,
            CameraShake
        }

        /// <summary>
        /// One timed step; which fields matter depends on the chosen action. data holds a trigger
        /// name, a message name, a level index or on/off text.
        /// </summary>
        [System.Serializable]
        public class SceneAction
        {
            /// <summary>
            /// Measured in seconds after enable, not after the previous action, so steps can
            /// overlap.
            /// </summary>
            [Range(0, 30)]
            public float timeline;

            public ActionOptions action;

            public CinematicActor actor;
            public string data;

            public CameraConfig cameraConfig;

            public GameObject gameObject;
        }

        /// <summary>
        /// Shared settings for look-at and shake steps: look-at reads the zoom and time fields, and
        /// shake reads the shake fields.
        /// </summary>
        [System.Serializable]
        public class CameraConfig
        {
            public CameraLookAt camera;
            public CameraPathShake shake;
            public Transform target;
            public float zoom = 10;
            public float zoomInTime = 1;
            public float lookingTime = 2;
            public float zoomOutTime = 1;


            /// <summary>
            /// Defaults to 0 because it has no initializer, unlike the two fields below.
            /// </summary>
            public float shakeTime; // Para CameraPathShake
            public float shakeAmount = 0.7f; //Para CameraPathShake
            public int vibrato = 10; //Para CameraPathShake
        }

        public List<SceneAction> sceneActions;

        private string sceneKey;

        protected void OnEnable()
        {
            foreach(SceneAction _action in sceneActions)
            {
                StartCoroutine(ExecuteAction(_action));
            }
        }

        protected void OnDisable()
        {
            // Pending steps are dropped; steps that already ran are not undone.
            StopAllCoroutines();
        }

        public void AssignKey(string _key)
        {
            sceneKey = _key;
        }

        protected IEnumerator ExecuteAction(SceneAction _action)
        {
            yield return new WaitForSeconds(_action.timeline);

            // None matches no case and does nothing.
            switch (_action.action)
            {
                case ActionOptions.ActivateActor:
                    ActivateActor(_action.actor);
                    break;

                case ActionOptions.DeactivateActor:
                    DeactivateActor(_action.actor);
                    break;

                case ActionOptions.SendTrigger:
                    SendTrigger(_action.actor, _action.data);
                    break;

                case ActionOptions.SendMessage:
                    SendMessage(_action.actor, _action.data);
                    break;

                case ActionOptions.OpenLevelScreen:
                    // data must parse as an integer level index; otherwise int.Parse throws and
                    // the step does not run.
                    OpenLevelScreen(int.Parse(_action.data));
                    break;

                case ActionOptions.ActionCompleted:
                    CallToOnActionCompleted();
                    break;

                case ActionOptions.CameraLookAt:
                    CameraLookAt(_action.cameraConfig);
                    break;

                case ActionOptions.SetActive:
                    SetActive(_action.gameObject, _action.data);
                    break;

                case ActionOptions.CameraShake:
                    CameraShake(_action.cameraConfig);
                    break;
            }
        }

        protected void ActivateActor(CinematicActor _actor)
        {
            if (_actor == null)
            {
                Debug.LogError("[SceneDirector] Selected actor is null. Scene: " + name);
                return;
            }
            _actor.ActivateActor();
        }

        protected void DeactivateActor(CinematicActor _actor)
        {
            if (_actor == null)
            {
                Debug.LogError("[SceneDirector] Selected actor is null. Scene: " + name);
                return;
            }
            _actor.DeactivateActor();
        }

        protected void SendTrigger(CinematicActor _actor, string _trigger)
        {
            if (_actor == null)
            {
                Debug.LogError("[SceneDirector] Selected actor is null. Scene: " + name);
                return;
            }
            if (_actor.myAnimator == null)
            {
                Debug.LogError("[SceneDirector] Selected animator is null. Scene: " + name);
                return;
            }
            _actor.SetTrigger(_trigger);
        }

        protected void SendMessage(CinematicActor _actor, string _msg)
        {
            if (_actor == null)
            {
                Debug.LogError("[SceneDirector] Selected actor is null. Scene: " + name);
                return;
            }

            // Unity's SendMessage calls the method named by data on every component of the actor's
            // GameObject.
            _actor.SendMessage(_msg);
        }

        protected void OpenLevelScreen(int levelIndex)
        {
            AbstractLevelButton _button = Singleton<MapFSM>.Instance.pathDrawer.GetBaseFromLevelIndex(levelIndex);
            _button.IsUnlocked = true;
            Singleton<MapFSM>.Instance.pathDrawer.InitLineAnimation();
            _button.OpenButtonLevelInfo();
        }

        protected void CallToOnActionCompleted()
        {
            // Reports completion under the key from AssignKey, which releases a listener waiting
            // on that key.
            CustomActionEnterMapListener.CallOnActionCompleted(sceneKey);
        }

        protected void CameraLookAt(CameraConfig _config)
        {
            // When no camera is assigned, the first CameraLookAt found in the scene is stored back
            // into the config, so the lookup and error log happen only once per config.
            if(_config.camera == null)
            {
                Debug.LogError("[" + name + "] CameraLookAt Component not found. Finding it on scene");
                _config.camera = FindObjectOfType<CameraLookAt>();
            }
            _config.camera.LookAt(_config.target, _config.zoom, _config.zoomInTime, _config.lookingTime, _config.zoomOutTime);
        }

        protected void CameraShake(CameraConfig _config)
        {
            // Same fallback as the look-at step, cached in the config.
            if (_config.shake == null)
            {
                Debug.LogError("[" + name + "] CameraPathShake Component not found. Finding it on scene");
                _config.shake = FindObjectOfType<CameraPathShake>();
            }
            _config.shake.Shake(_config.shakeTime, _config.shakeAmount, _config.vibrato);
        }

        protected void SetActive(GameObject _gameObject, string _value)
        {
            // "true" in any case, or exactly "1", activates; anything else, such as "yes" or "0",
            // deactivates.
            _gameObject.SetActive(_value.ToLower() == "true" || _value == "1");
        }
    }
}
