/*
 * On Start, reparents this object under the GameObject named by futureFatherName and zeroes its
 * local position. If no such object is found, it logs an error instead.
 */
using ElmeNex.Core.Utils;
using UnityEngine;

namespace ObnoNex.UI
{
    public class SendHelperTransformToSpecificParent : MonoBehaviour
    {
        public string futureFatherName;

        private void Start()
        {
            // GameObject.Find only returns active objects.
            GameObject gO = GameObject.Find(futureFatherName);
            if (gO != null)
            {
                transform.SetParent(gO.transform);
                transform.localPosition = Vector3.zero;
            }
            else
            {
                Debug.LogError(gameObject.name + "Couldn't find the name provided in SendHelperTransformToSpecificParent: " + futureFatherName);
            }
        }
    }
}
