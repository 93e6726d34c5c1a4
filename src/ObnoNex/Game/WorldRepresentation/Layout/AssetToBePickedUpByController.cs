/*
 * Announces its own GameObject through a static event in Start, so a subscriber attached before
 * that moment receives the object. With no subscribers the announcement is skipped, and the empty
 * lifecycle methods do nothing.
 */
using System;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.LevelControllers;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Layout
{
    public class AssetToBePickedUpByController : MonoBehaviour
    {
        public static event Action<GameObject> OnSendAssetForController;
        
        void Reset()
        {
        	
        }
        
        void Awake()
        {
            
        }
        
        void Start()
        {
            if(OnSendAssetForController != null)
            {
                OnSendAssetForController(this.gameObject);
            }
        }

        void OnDestroy()
        {
        	
        }
    }
}
