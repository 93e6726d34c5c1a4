/*
 * Turns pointer clicks on this object into a static string event. Each click logs the object's
 * name and raises OnButtonFalconClicked with the configured clickedEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

namespace ObnoNex.Game.WorldRepresentation.Layout
{
    public class ButtonMilleniumFalconBehaviour : MonoBehaviour, IPointerClickHandler
    {
        [Space(5)]
        [Header("Button Event")]
        public string clickedEvent;

        public static Action<string> OnButtonFalconClicked;

        public void OnPointerClick(PointerEventData eventData)
        {
            Debug.Log("Button " + name + " clicked");
            LaunchClickEvent(clickedEvent);
        }

        protected void LaunchClickEvent(string eventName)
        {
            // The null check skips the raise when no listener is subscribed.
            if (OnButtonFalconClicked != null)
            {
                OnButtonFalconClicked(eventName);
            }
        }
    }
}
