using ObnoNex.Game.WorldRepresentation.Layout;
using System.Collections;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory {
    public class GlowLooper : MonoBehaviour {

        #region Public methods

        /// <summary>
        /// Init GlowLoop Coroutine when it is called.
        /// </summary>
        void Awake() {
            // With AutoInitComponent off, the owner must call InitComponent before FullPower or
            // RegularPower, which need myMaterial.
            if (AutoInitComponent) {
                InitComponent();
            }
        }

        /// <summary>
        /// Stops GlowLoop.
        /// </summary>
        void OnDestroy() {
            StopAllCoroutines();
        }

        /// <summary>
        /// Initializes this component.
        /// </summary>
        public void InitComponent() {
            // Renderer.material gives a per-renderer instance, so the glow does not change other
            // objects sharing the material.
            myMaterial = _renderer.material;
            if (startAtFullPower) {
                FullPower();
            } else {
                RegularPower();
            }
        }

        /// <summary>
        /// Adjust Glowloop to Full Powered values.
        /// </summary>
        public void FullPower() {
            // Stops the old loop first so that two loops never write alpha together.
            if (colorUpdate != null) { StopCoroutine(colorUpdate); }
            colorUpdate = StartCoroutine(GlowLoop(minFullValue, maxFullValue, speedFullValue));
        }

        /// <summary>
        /// Adjust Glowloop to Regular Power values.
        /// </summary>
        public void RegularPower() {
            if (colorUpdate != null) { StopCoroutine(colorUpdate); }
            colorUpdate = StartCoroutine(GlowLoop(minRegularValue, maxRegularValue, speedRegularValue));
        }

        #endregion

        #region Runtime methods

        /// <summary>
        /// Writes the alpha property to the selected color material property with settup parameters.
        /// </summary>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <returns></returns>
        private IEnumerator GlowLoop(float minValue, float maxValue, float speed) {
            Color color = myMaterial.GetColor(colorProperty);
            float currentAlpha = color.a;
            bool increasing = true;
            // Direction is taken from the current alpha, so switching modes carries on smoothly
            // instead of jumping.
            if (currentAlpha >= maxValue) {
                increasing = false;
            } else if (currentAlpha <= minValue) {
                increasing = true;
            }
            while (true) {
                // Update alpha and material color
                if (!increasing) {
                    currentAlpha -= Time.deltaTime * speed;
                } else {
                    currentAlpha += Time.deltaTime * speed;
                }
                // Clamp01 keeps alpha valid; bounds are checked after the step, so alpha may go
                // past min or max by one frame's step.
                currentAlpha = Mathf.Clamp01(currentAlpha);
                // Only alpha changes; RGB keeps the values read when this loop started.
                myMaterial.SetColor(colorProperty, new Color(color.r, color.g, color.b, currentAlpha));
                // Update increase direction
                if (currentAlpha >= maxValue) {
                    increasing = false;
                } else if (currentAlpha <= minValue) {
                    increasing = true;
                }
                yield return null;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Calls [optional] Awake GlowLoop Initialization.
        /// </summary>
        public bool AutoInitComponent;

        /// <summary>
        /// If [true] sets Full Power on Init.
        /// </summary>
        public bool startAtFullPower;

        /// <summary>
        /// Material color property name to control.
        /// </summary>
        public string colorProperty = "_Color";
        /// <summary>
        /// Min alpha value on Regular mode.
        /// </summary>
        public float minRegularValue = .1f;
        /// <summary>
        /// Max alpha value on Regular mode.
        /// </summary>
        public float maxRegularValue = .5f;
        /// <summary>
        /// Alpha fade speed on Regular mode.
        /// </summary>
        public float speedRegularValue = .5f;
        /// <summary>
        /// Min alpha value on Full mode.
        /// </summary>
        public float minFullValue = .5f;
        /// <summary>
        /// Max alpha value on Full mode.
        /// </summary>
        public float maxFullValue = .8f;
        /// <summary>
        /// Alpha fade speed on Full mode.
        /// </summary>
        public float speedFullValue = 1f;

        #endregion

        #region Fields

        /// <summary>
        /// Related renderer to control color material.
        /// </summary>
        public Renderer _renderer;

        /// <summary>
        /// _renderer material.
        /// </summary>
        private Material myMaterial;

        /// <summary>
        /// GlowLoop(x, y, z) enumerator.
        /// </summary>
        private Coroutine colorUpdate; 

        #endregion
    }
}
