/*
 * Scrolls the "_Mask" texture of a renderer's own material copy: Update writes offsetX and offsetY
 * into that texture offset every frame, so changing the fields from outside moves the mask.
 * LoadingScreen reads Material to swap the mask texture.
 */
using UnityEngine;

namespace ObnoNex.Menu.Loading
{
    /// <summary>
    /// Handles the alpha mask animations
    /// </summary>
    public class AlphaMask : MonoBehaviour 
    {
        public Renderer myRenderer;

        public Material Material
        {
            get
            {
                return alphaMaterial;
            }
        }

        public float offsetX = 1.0f;
        public float offsetY = -1.0f;

        protected Material alphaMaterial;

        // Awake
        void Awake()
        {
            if (myRenderer == null)
            {
                myRenderer = GetComponent<Renderer>();
            }
            // Renderer.material gives this renderer its own material instance, so edits here don't
            // touch the shared asset.
            alphaMaterial = myRenderer.material;
        }

        /// <summary>
        /// Sets the texture scale.
        /// </summary>
        public void SetTextureScale(Material material, string parameter, Vector2 values)
        {
            material.SetTextureScale(parameter, values);

        } // end function

        /// <summary>
        /// Sets the texture offset.
        /// </summary>
        public void SetTextureOffset(Material material, string parameter, Vector2 values)
        {
            material.SetTextureOffset(parameter, values);
            // Stores the values back so the next Update keeps them rather than restoring the old
            // offset.
            offsetX = values.x;
            offsetY = values.y;
        }

        void Update()
        {
            SetTextureOffset(alphaMaterial, "_Mask", new Vector2(offsetX, offsetY));
        }
    } // end class
} // end namespace
