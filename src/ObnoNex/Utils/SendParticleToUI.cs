/*
 * Pulls the live particles of each object's ParticleSystem toward the target instead of tweening
 * the transforms themselves. MoveTo starts one MoveParticles coroutine per object at the same
 * time. Each coroutine reads the particles every frame, pulls them toward the target, moves away
 * those that arrive and writes them back, until duration has elapsed.
 */
using System;
using System.Collections;
using UnityEngine;

namespace ObnoNex.Utils
{
    public class SendParticleToUI : SendObjectToUI
    {
        protected override IEnumerator MoveTo(Vector3 _destination, Action _OnDone)
        {
            for (int i = 0; i < objects.Length; i++)
            {
                // Each coroutine gets the target as an offset from its own object's position
                // rather than as the world point.
                Vector3 newDestination = _destination - objects[i].position;

                StartCoroutine(MoveParticles(objects[i], newDestination, _OnDone));
            }
            yield return null;
        }

        protected IEnumerator MoveParticles(Transform t, Vector3 _destination, Action _OnDone)
        {
            ParticleSystem pSys = t.GetComponent<ParticleSystem>();
            ParticleSystem.Particle[] m_Particles = null;

            float time = 0f;
            float[] timer = null;

            InitializeIfNeeded(ref m_Particles, ref timer, pSys);

            while (duration > time)
            {
                if (pSys == null)
                {
                    yield break;
                }
                time += Time.deltaTime;

                for (int i = 0; i < timer.Length; i++)
                {
                    // Timers rise by 1/(duration - 0.2) per second; at a 0.9 s duration that is
                    // about 1.43 per second, so a timer starting at 0 reaches 1 after 0.7 s.
                    timer[i] += Time.deltaTime * 1f / (duration - 0.2f);
                }

                int numParticlesAlive = pSys.GetParticles(m_Particles);

                for (int i = 0; i < numParticlesAlive; i++)
                {
                    if (timer[i] >= 0.0f)
                    {
                        // Lerping with a growing factor closes a larger share of the remaining gap
                        // each frame, and a factor of 1 or more lands exactly on the target.
                        m_Particles[i].position = Vector3.Lerp(m_Particles[i].position, _destination, timer[i]);
                    }

                    if ((_destination - m_Particles[i].position).sqrMagnitude < 0.9f)
                    {
                        if (i == numParticlesAlive - 1)
                        {
                            if (_OnDone != null)
                            {
                                _OnDone();
                            }
                            StartCoroutine(DestroyThis(destroyTime));
                        }
                        // A particle within squared distance 0.9 counts as arrived; its timer is
                        // pushed far negative so it is never pulled again, and it is moved far
                        // away.
                        timer[i] = -4000f;
                        m_Particles[i].position = new Vector3(1000f, 1000f, 1000f);
                    }
                }


                pSys.SetParticles(m_Particles, numParticlesAlive);
                yield return null;
            }
        }

        private void InitializeIfNeeded(ref ParticleSystem.Particle[] m_Particles, ref float[] timer, ParticleSystem pSys)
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
    }
}
