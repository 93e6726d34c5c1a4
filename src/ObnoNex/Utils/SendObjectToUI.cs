/*
 * Flies a set of child transforms from where they are to a point matching a target seen by another
 * camera, using DOTween path and scale tweens. MoveObject maps the target into this camera's world
 * space and starts the MoveTo coroutine, which launches one tween per object with a delay between
 * launches. When the last non-null object finishes scaling, the final particle plays at the
 * target, the callback runs and the whole object is destroyed after destroyTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace ObnoNex.Utils
{
    public class SendObjectToUI : MonoBehaviour
    {
        [Tooltip("Particle played at the end")]
        public ParticleSystem finalParticle;
        [Tooltip("Child objects that will be moved independently with delay")]
        public Transform[] objects;
        [Space(
            5f)]
        [Header("Curve properties")]
        public float duration = 0.9f;
        public Vector3 finalScale = Vector3.zero;
        public Ease movementCurve = Ease.InCubic;
        public Ease scaleCurve = Ease.InCubic;

        public float durationBetweenObjects = 0.2f;
        [Tooltip("Time until this object is destroyed after completing curve")]
        public float destroyTime = 1f;

        protected void OnDestroy()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// Fills objects with fresh copies of the prefabs, parented to this transform and reset to
        /// its local origin and rotation.
        /// </summary>
        public virtual void InstantiateObjects(List<Transform> prefabs)
        {
            List<Transform> t = new List<Transform>();

            foreach (Transform prefab in prefabs)
            {
                Transform _t = Instantiate(prefab, transform);
                _t.localPosition = Vector3.zero;
                _t.localRotation = Quaternion.identity;

                t.Add(_t);
            }

            objects = t.ToArray();
        }

        public virtual void MoveObject(Transform _destination, Camera _thisCamera, Camera _destinationCamera, Action _OnDone = null)
        {
            // Going through screen space lets the target live under a different camera; the screen
            // z, which is depth from the destination camera, becomes the distance in front of this
            // camera.
            Vector3 screenPos = _destinationCamera.WorldToScreenPoint(_destination.position);
            Vector3 worldPos = _thisCamera.ScreenToWorldPoint(screenPos);

            StartCoroutine(MoveTo(worldPos, _OnDone));
        }

        protected virtual IEnumerator MoveTo(Vector3 _destination, Action _OnDone)
        {
            // The last object still there finishes the move; a missing one is skipped below.
            int lastIndex = Array.FindLastIndex(objects, o => o != null);
            for (int a = 0; a < objects.Length; a++)
            {
                if (objects[a] == null)
                {
                    continue;
                }

                
                // The middle waypoint is halfway along the straight line from the object's current
                // position to the target.
                Vector3 middle = Vector3.Lerp(objects[a].transform.position, _destination, 0.5f);

                objects[a].DOPath(new Vector3[] { objects[a].position, middle, _destination }, duration
                          , pathType: PathType.CatmullRom, pathMode: PathMode.Full3D)
                    .SetEase(movementCurve);

                // The lambda captures a per-iteration copy of the index, so it reads the value
                // from when the tween was created.
                int index = a;
                objects[a].DOScale(finalScale, duration).SetEase(scaleCurve).OnComplete(() =>
                {
                    if (index == lastIndex)
                    {
                        if (finalParticle != null)
                        {
                            finalParticle.transform.position = _destination;
                            finalParticle.Play(true);
                        }

                        if (_OnDone != null)
                        {
                            _OnDone();
                        }
                        StartCoroutine(DestroyThis(destroyTime));
                    }
                });

                // Staggers the launches: with three objects, 0.2 s spacing and 0.9 s duration, the
                // last one starts at 0.4 s and finishes at 1.3 s.
                yield return new WaitForSeconds(durationBetweenObjects);
            }
        }

        /// <summary>
        /// Allocates a particle buffer sized to maxParticles only when it is missing or too small,
        /// and gives each slot a start-delay timer between -0.7 and 0 so the particles do not all
        /// begin moving at once.
        /// </summary>
        protected virtual void InitializeIfNeeded(ref ParticleSystem.Particle[] m_Particles, ref float[] timer, ParticleSystem pSys)
        {
            if (m_Particles == null || m_Particles.Length < pSys.main.maxParticles)
            {
                m_Particles = new ParticleSystem.Particle[pSys.main.maxParticles];
                timer = new float[m_Particles.Length];

                for (int a = 0; a < timer.Length; a++)
                {
                    timer[a] = UnityEngine.Random.Range(-0.7f, 0f);
                }
            }
        }

        protected virtual IEnumerator DestroyThis(float destroyTime)
        {
            yield return new WaitForSeconds(destroyTime);
            Destroy(gameObject);
        }
    }
}
