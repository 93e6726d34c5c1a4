/*
 * Pushes six inspector floats into every material of a skinned mesh renderer each frame, so
 * changed values reach the shader immediately.
 */
using UnityEngine;

namespace ObnoNex.Maps
{
    public class ShaderGlicthController : MonoBehaviour
    {
        [Header("References")]
        public SkinnedMeshRenderer skinnedMeshRenderer;
        Material[] materials;

        [Header("Settings")]
        public float multiplicador = 90;
        public float velocity = 1;
        public float fresnel = 3.2f;
        public float distance = 85;
        public float fadeDistance = 177;
        public float fallOff = 2.9f;

        /// <summary>
        /// Fills in the renderer from the same object when it is empty.
        /// </summary>
        private void Reset() {
            if (skinnedMeshRenderer == null) {
                skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
            }
        }

    	void Awake () {
    		// Renderer.materials returns per-renderer material instances, so values set in Update
    		// affect this renderer only and not the shared assets.
    		materials = skinnedMeshRenderer.materials;
    	}
    	void Update () {
    		for(int i = 0; i < materials.Length; i++)
            {
                materials[i].SetFloat("_Multiplicador", multiplicador);
                materials[i].SetFloat("_Velocity", velocity);
                materials[i].SetFloat("_Fresnel", fresnel);
                materials[i].SetFloat("_Distance", distance);
                materials[i].SetFloat("_FadeDistance", fadeDistance);
                materials[i].SetFloat("_FallOff", fallOff);
            }
            
    	}
    }
}
