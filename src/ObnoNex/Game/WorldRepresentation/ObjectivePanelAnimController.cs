/*
 * Keeps an objective panel for 10 seconds and then destroys its GameObject. EnableRender switches
 * the referenced renderer on, which matters only while the panel still exists.
 */
using UnityEngine;
using System.Collections;

namespace ObnoNex.Game.WorldRepresentation
{
    public class ObjectivePanelAnimController : MonoBehaviour
    {
        [Space(5)]

        [Header("References and config")]
        public Renderer bb8Renderer;

        private void OnDestroy()
        {
            StopAllCoroutines();
        }

        // Use this for initialization
        void Start()
        {
            StartCoroutine(AutoDestroy());
        }

        IEnumerator AutoDestroy()
        {
            // WaitForSeconds counts scaled time, so a lower Time.timeScale stretches this
            // lifetime.
            yield return new WaitForSeconds(10);
            Destroy(gameObject);
        }

        public void EnableRender()
        {
            bb8Renderer.enabled = true;
        }
    }
}
