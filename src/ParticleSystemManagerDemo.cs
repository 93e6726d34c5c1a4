/*
 * In Awake, pre-caches a particle prefab through the ParticleSystemManager singleton. Each button
 * click then plays the prefab near a point in front of the main camera.
 */
using UnityEngine;
using UnityEngine.UI;

using ElmeNex.Core.Utils;
using ElmeNex.Engine.Particles;

public class ParticleSystemManagerDemo : MonoBehaviour 
{
    public GameObject particlesPrefab;
    public Button     button;

    private void OnEnable ()
    {
        button.onClick.AddListener(ButtonClickAction);
    }

    private void Awake ()
    {
        Singleton<ParticleSystemManager>.Instance.CacheParticleSystem(particlesPrefab, false);   
    }

    private void ButtonClickAction ()
    {
        // The point is six units along the camera's forward direction, offset by a random point
        // inside a unit sphere.
        Vector3 position = Camera.main.transform.position + Camera.main.transform.forward * 6f + Random.insideUnitSphere;

        Singleton<ParticleSystemManager>.Instance.Play(particlesPrefab, position, false);
    }
}
