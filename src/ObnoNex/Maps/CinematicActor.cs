/*
 * HoloFxController fades renderers in and out by blending one float material property, on every
 * material of its renderers, from its current value to a target state over time. CinematicActor is
 * a scene-controlled object. Activating it turns the GameObject on and plays the appear blend;
 * deactivating it plays the disappear blend and turns the object off only when that blend ends. It
 * also forwards animator triggers and a completion signal, keyed by its scene key, to
 * CustomActionEnterMapListener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObnoNex.Maps
{
    public class HoloFxController : MonoBehaviour
    {
        /// <summary>
        /// One named target for the blended property: which material float to set, the value to
        /// reach, and the seconds taken to reach it.
        /// </summary>
        [System.Serializable]
        public class FxState
        {
            public string name;
            public string parameterName1;
            public float parameterValue1;
            public float blendTime;
            public bool initialState;

            public FxState(string _name, string _parameterName1, float _parameterValue1, float _blendTime, bool _initialState)
            {
                this.name = _name;
                this.parameterName1 = _parameterName1;
                this.parameterValue1 = _parameterValue1;
                this.blendTime = _blendTime;
                this.initialState = _initialState;
            }
        }

        public Renderer[] myRenderers;
        public FxState[] states;

        public GameObject appearParticlePrefab;
        public Vector3 particleOffset;

        public bool playAppearParticle = true;

        /// <summary>
        /// Editor defaults: index 0 hides and index 1 shows, which is the order PlayDisappearEffect
        /// and PlayAppearEffect rely on.
        /// </summary>
        private void Reset()
        {
            if(myRenderers == null || myRenderers.Length == 0)
            {
                myRenderers = GetComponentsInChildren<Renderer>();
            }

            if (states == null || states.Length == 0)
            {
                states = new FxState[2];
                states[0] = new FxState("NoVisible", "_Offset_Y", -10, 1, true);
                states[1] = new FxState("Visible", "_Offset_Y", -5, 1, false);
            }
        }

        void Awake()
        {
            // Only the first state flagged initialState is applied; with none flagged, the
            // materials keep their authored values.
            foreach (FxState _state in states)
            {
                if (_state.initialState)
                {
                    SetParameters(_state);
                    break;
                }
            }
        }

        public void PlayAppearEffect(Action _postAction = null)
        {
            // Stopping any running blend keeps two blends from writing the property at once; the
            // post action of a stopped blend never runs.
            StopAllCoroutines();

            StartCoroutine(BlendFx(states[1], _postAction));

            if (playAppearParticle)
            {
                if (appearParticlePrefab == null)
                {
                    Debug.LogError("[HoloFxController] appearParticlePrefab NO DEFINIDO en " + gameObject.name + ". SI LEES ESTO, NO TE PREOCUPES, PERO LLAMA A RAMIRO. ÉL SABRÁ.");
                }
                else
                {
                    // Spawned as a child, so particleOffset is relative to this object.
                    GameObject particle = Instantiate<GameObject>(appearParticlePrefab, transform);
                    particle.transform.localPosition = particleOffset;
                }
            }
        }

        public void PlayDisappearEffect(Action _postAction = null)
        {
            StopAllCoroutines();

            StartCoroutine(BlendFx(states[0], _postAction));
        }

        public IEnumerator BlendFx(FxState _newState, Action _postAction = null)
        {
            // The start value comes from the first renderer's first material and is used for all
            // renderers, so they all blend from that one value.
            float cachedParameter1Value = myRenderers[0].material.GetFloat(_newState.parameterName1);

            float timer = 0;

            while (timer <= _newState.blendTime)
            {
                foreach (Renderer _myRenderer in myRenderers)
                {
                    foreach (Material _myMaterial in _myRenderer.materials)
                    {
                        // Example: blending from -10 to -5 over 1 second sets -7.5 when timer is
                        // 0.5.
                        _myMaterial.SetFloat(_newState.parameterName1, Mathf.Lerp(cachedParameter1Value, _newState.parameterValue1, timer / _newState.blendTime));
                    }
                }

                timer += Time.deltaTime;

                yield return null;
            }

            // The loop can stop just short of t = 1, so the target is written once more to land
            // exactly on it before the callback runs.
            SetParameters(_newState);
            _postAction?.Invoke();
        }

        public void SetParameters(FxState state)
        {
            foreach (Renderer _myRenderer in myRenderers)
            {
                foreach (Material _myMaterial in _myRenderer.materials)
                {
                    _myMaterial.SetFloat(state.parameterName1, state.parameterValue1);
                }
            }
        }
    }



    public class CinematicActor : MonoBehaviour
    {
        public Animator myAnimator;
        public HoloFxController fxController;

        private string sceneKey;

        void Reset()
        {
            if(myAnimator == null)
            {
                myAnimator = GetComponentInChildren<Animator>();
            }

            if(fxController == null)
            {
                fxController = GetComponentInChildren<HoloFxController>();
            }
        }

        public void AssignKey(string _key)
        {
            sceneKey = _key;
        }

        /// <summary>
        /// Raises the listener's completion event with the key given to AssignKey, which ends a
        /// wait on that key.
        /// </summary>
        public void CallToOnActionCompleted()
        {
            CustomActionEnterMapListener.CallOnActionCompleted(sceneKey);
        }

        public void ActivateActor()
        {
            // The object is made active first because Unity cannot start the blend coroutine on an
            // inactive GameObject.
            gameObject.SetActive(true);

            if (fxController != null)
            {
                fxController.PlayAppearEffect();
            }
        }

        public void DeactivateActor()
        {
            if (fxController != null)
            {
                // The object stays active until the disappear blend finishes, and then the
                // callback hides it.
                fxController.PlayDisappearEffect(() => Disable());
            }
            else
            {
                Disable();
            }
        }

        public void SetTrigger(string _trigger)
        {
            myAnimator.SetTrigger(_trigger);
        }

        void Disable()
        {
            gameObject.SetActive(false);
        }
    }
}
