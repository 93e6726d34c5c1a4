/*
 * Scrolls the background in two ways. Each frame it shifts the texture offset of every layer
 * renderer, and it slides keyed groups of transforms along x or y in looping passes. Both motions
 * are scaled by environmentSpeed, which DoChangeEnvironmentSpeed can ease toward a new value over
 * time. Groups marked autoStart begin moving in Start, and other groups start when
 * TriggerMovingGroup is called with their keyName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElmeNex.Core.Utils;


namespace ObnoNex.Game.WorldRepresentation.Layout
{
    public class TerrainMoverController : MonoBehaviour
    {
        [Header("Renderer of each 2D layer")]
        [Space(5)]
        public Renderer[] layersRenderers;

        [Header("Offset Speed of each 2D layer")]
        public float[] offsetSpeeds;

        [Serializable] 
        public class MovingGroup { 
            public Transform group;
            public string keyName;
            public float initialPos;
            public float amplitude;
            public float speed;
            public float waitTime;
            public bool vertical;
            public bool enabled = true;
            public bool autoStart = true;
            public bool loop = true;

            protected bool inInitialPos = true;
            public bool InInitialPos { get { return inInitialPos; } }
            
            /// <summary>
            /// Runs one group's motion as a coroutine owned by the controller. It places the group
            /// at initialPos, waits waitTime before each pass, and slides the group down to
            /// -amplitude. It then jumps the group to +amplitude, so later passes start from
            /// amplitude rather than initialPos. For example, with initialPos 0, amplitude 10,
            /// speed 2 and environmentSpeed 1, the first pass takes 5 s and each later pass takes
            /// 10 s. If speed or environmentSpeed is zero, the group stays in place and the
            /// coroutine keeps yielding. A disabled group does nothing.
            /// </summary>
            public IEnumerator Movement(TerrainMoverController owner)
            {
                if (group == null)
                {
                    Debug.LogError("[TerrainMoverController] Wrong config. group null");
                    yield break;
                }

                if (enabled)
                {
                    // Set to initial position
                    if (!vertical)
                    {
                        group.localPosition = new Vector3(initialPos, group.localPosition.y, group.localPosition.z);
                    }
                    else
                    {
                        group.localPosition = new Vector3(group.localPosition.x, initialPos, group.localPosition.z);
                    }

                    do
                    {
                        yield return new WaitForSeconds(waitTime);

                        // InInitialPos is false for the whole pass and is set back to true only
                        // after the jump back to amplitude.
                        inInitialPos = false;

                        if (!vertical)
                        {
                            while (group.localPosition.x > -amplitude)
                            {
                                group.localPosition = new Vector3(group.localPosition.x - Time.deltaTime * speed * owner.environmentSpeed, group.localPosition.y, group.localPosition.z);
                                yield return null;
                            }
                        }
                        else
                        {
                            while (group.localPosition.y > -amplitude)
                            {
                                group.localPosition = new Vector3(group.localPosition.x, group.localPosition.y - Time.deltaTime * speed * owner.environmentSpeed, group.localPosition.z);
                                yield return null;
                            }
                        }

                        // Set to initial position
                        if (!vertical)
                        {
                            group.localPosition = new Vector3(amplitude, group.localPosition.y, group.localPosition.z);
                        }
                        else
                        {
                            group.localPosition = new Vector3(group.localPosition.x, amplitude, group.localPosition.z);
                        }

                        inInitialPos = true;
                    } while (loop);
                }
            }
        }

        // Controlling variables
        public List<MovingGroup> movingGroups;
        private float currentOffset;
        protected bool isInTransition = false;
        public string textureProperty = "_MainTex";

        // Tiling speed of environment
        [Range(0f, 10f)]
        public float environmentSpeed = 1f;

        /// <summary>
        /// A null list logs an error and starts nothing; null entries are logged and skipped, so
        /// the remaining groups still start.
        /// </summary>
        private void Start()
        {
            // Start movements
            if (movingGroups == null)
            {
                Debug.LogError("[TerrainMoverController] Wrong config. movingGroups null");
                return;
            }

            foreach (MovingGroup mov in movingGroups)
            {
                if (mov == null)
                {
                    Debug.LogError("[TerrainMoverController] Wrong config. group in movingGroups null");
                    continue;
                }

                if (mov.autoStart)
                {
                    StartCoroutine(mov.Movement(this));
                }
            }
        }

        private void Update()
        {
            TilingOffset();
        }

        /// <summary>
        /// Stopping all coroutines also ends every group's Movement, because those coroutines run
        /// on this component.
        /// </summary>
        private void OnDestroy()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// Dampens (and resets) or incresase the speed to a specific new one
        /// </summary>
        public void ChangeEnvironmentSpeed(float newSpeed, float changeTime = 1f, AnimationCurve acelerationCurve = null)
        {
            // Each call starts its own easing coroutine.
            StartCoroutine(DoChangeEnvironmentSpeed(newSpeed, changeTime, acelerationCurve));
        }

        /// <summary>
        /// Starts the movement of the moving group with the given key
        /// </summary>
        public void TriggerMovingGroup(string _key)
        {
            // Each call starts a new Movement coroutine for the group; an unknown key starts
            // nothing.
            MovingGroup movingGroup = GetMovingGroup(_key);

            if (movingGroup != null)
            {
                StartCoroutine(movingGroup.Movement(this));
            }
        }

        /// <summary>
        /// Returns the first group whose keyName matches, skipping null entries with an error log.
        /// It returns null, with a log, when there is no list or no match.
        /// </summary>
        public MovingGroup GetMovingGroup(string _key)
        {
            if (movingGroups == null)
            {
                Debug.LogError("[TerrainMoverController] Wrong config. movingGroups null");
                return null;
            }

            for (var i = 0; i < movingGroups.Count; ++i)
            {
                if (movingGroups[i] == null)
                {
                    Debug.LogError("[TerrainMoverController] Wrong config. group null in movingGroups");
                    continue;
                }

                if (movingGroups[i].keyName == _key)
                {
                    return movingGroups[i];
                }
            }

            Debug.Log("[TerrainMoverController] No Moving group found with key " + _key);
            return null;
        }

        /// <summary>
        /// Moves each layer's horizontal offset by offsetSpeeds[i] * deltaTime * environmentSpeed
        /// and pulls the result back under 1. For example, 0.98 + 0.025 = 1.005 becomes 0.005. The
        /// vertical offset is reset to 0 every frame.
        /// </summary>
        private void TilingOffset()
        {
            for (var i = 0; i < layersRenderers.Length; i++)
            {
                currentOffset = layersRenderers[i].material.GetTextureOffset(textureProperty).x + (offsetSpeeds[i] * Time.deltaTime * environmentSpeed);
                while (currentOffset > 1f)
                {
                    currentOffset--;
                }
                layersRenderers[i].material.SetTextureOffset(textureProperty, new Vector2(currentOffset, 0));
            }
        }

        public bool IsInTransition
        {
            get { return this.isInTransition; }
        }

        /// <summary>
        /// Lerps from the speed at the start toward newSpeed over changeTime. An optional curve
        /// remaps the time fraction; for example, going from 1 to 3 over 2 s gives 1.5 at 0.5 s
        /// without a curve. The final assignment snaps exactly to newSpeed. If changeTime is zero
        /// or less, the loop is skipped and the speed changes at once. IsInTransition reads true
        /// only while the loop runs.
        /// </summary>
        protected IEnumerator DoChangeEnvironmentSpeed(float newSpeed, float changeTime = 1f, AnimationCurve acelerationCurve = null)
        {
            isInTransition = true;
            float time = 0;
            float originalSpeed = environmentSpeed;
            while (time < changeTime)
            {
                if (acelerationCurve == null)
                    environmentSpeed = Mathf.Lerp(originalSpeed, newSpeed, time / changeTime);
                else
                    environmentSpeed = Mathf.Lerp(originalSpeed, newSpeed, acelerationCurve.Evaluate(time / changeTime));

                time += Time.deltaTime;
                yield return null;
            }

            environmentSpeed = newSpeed;
            isInTransition = false;
        }
    }
}
