/*
 * Flies a shot in a straight line from a start point to a target, with speedCurve shaping its
 * speed along the way, then spawns an optional explosion and destroys itself. StartMovingToTarget
 * copies both positions when it is called, so later movement of those transforms does not steer
 * the shot.
 */
using System.Collections;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation
{
    public class SelfMoveShotController : ShotController
    {
        [SerializeField]
        protected Vector3 origin;

        [SerializeField]
        protected Vector3 target;

        [SerializeField]
        protected float speed;

        [Header("Normalized speed curve. Multiply speed value.")]
        public AnimationCurve speedCurve;

        public GameObject explosionPrefab;

        public void StartMovingToTarget(Transform _origin, Transform _target,
            float _speed)
        {
            origin = _origin.position;
            target = _target.position;
            speed = _speed;

            StartCoroutine(Move());
        }

        protected IEnumerator Move()
        {
            float ammount = 0;
            float currentSpeed;

            // ammount is the fraction of the path covered. Each frame adds speed × curve value ×
            // deltaTime; e.g. speed 2 with a curve value of 0.5 at 60 fps adds about 0.0167.
            while (ammount < 1)
            {
                currentSpeed = speedCurve.Evaluate(ammount);
                if (currentSpeed == 0) //Avoid deadlock
                {
                    currentSpeed = 0.01f;
                }

                ammount += speed * currentSpeed * Time.deltaTime;

                // Vector3.Lerp clamps its factor to [0, 1], so an overshoot past 1 on the last
                // frame still lands exactly on the target.
                transform.position = Vector3.Lerp(origin, target, ammount);

                yield return null;
            }

            if (explosionPrefab != null)
            {
                GameObject explosion = Instantiate(explosionPrefab);
                explosion.transform.position = transform.position;
            }

            Destroy(gameObject);
        }
    }
}
