using UnityEngine;

namespace ObnoNex.Menu.PlanetsMap
{
    public class PlanetRotation : MonoBehaviour
    {
        [Space(5)]
        [Header("Planet Setting")]
        public bool xAsis;

        public float rotationSpeedX;

        public bool yAsis;

        public float rotationSpeedY;

        public bool zAsis;

        public float rotationSpeedZ;

        private Vector3 targetRotation;

        private void Awake()
        {
            targetRotation = transform.localRotation.eulerAngles;
        }

        /// <summary>
        /// Adds speed times frame time to the current Euler angle on each enabled axis. Disabled
        /// axes are reset to 0 every frame.
        /// </summary>
        private void Update()
        {
            targetRotation = new Vector3(xAsis ? GetX() : 0, yAsis ? GetY() : 0, zAsis ? GetZ() : 0);

            transform.localRotation = Quaternion.Euler(targetRotation);
        }

        float GetX()
        {
            // The angle is accumulated locally rather than read back from the quaternion,
            // which would fold near the 90 degree limit on the X axis.
            return targetRotation.x + (Time.deltaTime * rotationSpeedX);
        }

        float GetY()
        {
            return targetRotation.y + (Time.deltaTime * rotationSpeedY);
        }

        float GetZ()
        {
            return targetRotation.z + (Time.deltaTime * rotationSpeedZ);
        }
    }
}
