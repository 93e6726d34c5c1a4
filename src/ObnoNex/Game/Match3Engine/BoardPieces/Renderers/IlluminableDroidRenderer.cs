/*
 * Switches between stone, sand and sand-with-droid sprite layers on a board piece, and spawns a
 * short-lived particle effect. Awake hides the layers before any SetLayer call. SetLayer then
 * shows the layer for a given index, and when isFirst is set it also points the inherited
 * spriteRenderer at that layer's SpriteRenderer.
 */
using ElmeNex.Core.Utils;
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.BoardPieces.Renderers
{
    public class IlluminableDroidRenderer : PieceSpriteRenderer
    {
        #region FIELDS

        [Space (5)]
        [Header ("GameObject Illuminables")]
        public GameObject stoneLayer;
        public GameObject sandDroidLayer;
        public GameObject sandLayer;
        public GameObject sandEffect;

        public GameObject particle;

        bool isSandEffect;

        #endregion

        #region UNITY METHODS

        void Awake ()
        {
            // Passing true leaves sandEffect as it is and hides the other three layers.
            DisableAllLayers(true);
        }

        #endregion

        #region METHODS

        //Activates each sprite
        public void SetLayer (int index, bool hasDroid = false, bool isFirst = false)
        {
            // Index 2 only shows the stone layer and leaves the sand layers as they were. Index 1
            // hides the stone and shows the droid or plain sand layer, depending on hasDroid. Any
            // other index changes nothing.
            switch (index)
            {
                case 2:

                    stoneLayer.SetActive(true);

                    if(isFirst){

                        spriteRenderer = stoneLayer.GetComponent<SpriteRenderer>();
                    }

                    break;


                case 1:
                    stoneLayer.SetActive(false);
                    
                    if (hasDroid)
                    {
                        
                        sandDroidLayer.SetActive(true);

                        if (isFirst)
                        {

                            spriteRenderer = sandDroidLayer.GetComponent<SpriteRenderer>();
                        }
                    }
                    else
                    {
                        sandLayer.SetActive(true);

                        if (isFirst){
                            
                            spriteRenderer = sandLayer.GetComponent<SpriteRenderer>();
                        }
                    }

                    break;
            }
        }

        public void LaunchParticle()
        {
            // Spawns a copy of the particle prefab at this renderer's world position under the
            // manager's fx pool, then destroys it one second later. Setting the parent after the
            // position keeps that world position.
            Transform particInstance = GameObject.Instantiate(particle).transform;
            particInstance.position = transform.position;
            particInstance.parent = Singleton<Match3Manager>.Instance.fxPool;
            GameObject.Destroy(particInstance.gameObject, 1);
        }
        //Deactivate al sprites
        public void DisableAllLayers(bool isFirst = false)
        {
            stoneLayer.SetActive(false);
            // Only a call with isFirst false also hides sandEffect.
            if (!isFirst)
                sandEffect.SetActive(false);
			sandDroidLayer.SetActive(false);
            sandLayer.SetActive(false);
        }

        #endregion
    }
}
