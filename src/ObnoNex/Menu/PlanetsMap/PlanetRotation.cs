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
            // Adding to eulerAngles read back from a quaternion can behave oddly near the 90
            // degree limit on the X axis.
            return transform.localRotation.eulerAngles.x + (Time.deltaTime * rotationSpeedX);
        }

        float GetY()
        {
            return transform.localRotation.eulerAngles.y + (Time.deltaTime * rotationSpeedY);
        }

        float GetZ()
        {
            return transform.localRotation.eulerAngles.z + (Time.deltaTime * rotationSpeedZ);
        }
    }
}
