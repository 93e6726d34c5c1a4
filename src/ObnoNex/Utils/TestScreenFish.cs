/*
 * Moves the cube along a quadratic Bezier curve: OnEnable records p0's position as the start, then
 * Update advances a 0-to-1 timer scaled by speed and places the cube on the curve through p1
 * toward p2, snapping to p2 once the timer passes 1.
 */
using UnityEngine;

namespace ObnoNex.Utils
{
    public class TestScreenFish : MonoBehaviour
    {
        [Space(5f)]
        [Header("References")]
        public Camera ortographicCamera;
        public Camera perspectiveCamera;
        public Transform origin;
        public Transform destination;
        public Transform cube;
        public bool start;
        public float zDistance;
        public float speed;
        public float maxDistance = 7f;
        public Transform p0;
        public Transform p1;
        public Transform p2;

        private float distance;
        private Vector3 fakeDistance;
        private Vector3 targetPosition;
        private Vector3 initialPosition;
        private bool move;
        private float finalHeight;
        private float timer;

        private void OnEnable()
        {
            initialPosition = p0.transform.position;
        }

        public Vector3 OrtographicToScreen(Vector3 position)
        {
            // Projects a world point through the orthographic camera to screen space, then back
            // through the perspective camera, reusing that screen z as the depth.
            return perspectiveCamera.ScreenToWorldPoint(ortographicCamera.WorldToScreenPoint(position));
        }

        private void Update()
        {

            if (timer <= 1)
            {
                // With speed 0.5 the timer reaches 1 after about two seconds.
                timer += Time.deltaTime * speed;

                cube.transform.position = Bezier(initialPosition, p1.position, p2.position, timer);
            }
            else
            {
                cube.transform.position = p2.position;
            }
        }

        private Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, float time)
        {
            return Mathf.Pow(1f - time, 2f) * p0 + 2 * (1f - time) * time * p1 + Mathf.Pow(time, 2f) * p2;
        }

    }
}
