/*
 * Abstract contract for a level button's visuals, driven by AbstractLevelButton. On Awake it sets
 * every shared material of its child renderers to render queue 3002 and remembers the one named
 * after the font material. On destroy it resets only that material's queue, to -1, which Unity
 * treats as using the shader's own queue.
 */
using UnityEngine;

namespace ObnoNex.Maps.Bases.Abstract {
	public abstract class AbstractLevelButtonRenderer : MonoBehaviour {

		private Material fontMaterial = null;

		public abstract void InitComponent();
		public abstract void Activate();
        public abstract void Enable();
        public abstract void Disable();

        public abstract void DirectActivate();
		public abstract void Desactivate();
		public abstract void Unlock();
		public abstract void Lock();
		public abstract void SetTier(int tierNumber);
        public abstract void SetAnimateTier(int tierNumber);

		#region MonoBehaviour methods
		public virtual void Awake() {
			var renderers = this.GetComponentsInChildren<Renderer>();

			foreach(var renderer in renderers) {
				// Shared materials are assets used by other objects too, so this queue change
				// affects every user of the material.
				foreach(var m in renderer.sharedMaterials) {
					if (m == null) {
						continue;
					}

					if (m.name == "Exo-ExtraBold SDF Material") {
						this.fontMaterial = m;
					}

                    m.renderQueue = 3002;
				}
                
			}
		}

        public virtual void OnDestroy() {
            if (fontMaterial != null) {
                fontMaterial.renderQueue = -1;
            }
        }

        #endregion
    }
}
