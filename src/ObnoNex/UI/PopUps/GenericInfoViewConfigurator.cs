/*
 * Instantiates the prefab passed as the first configuration parameter inside the container. It
 * copies the prefab's anchored position, size and scale onto the copy, then initializes the copy's
 * InfoConfigurator.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using UnityEngine;

namespace ObnoNex.UI.PopUps
{
    public class GenericInfoViewConfigurator : WindowViewConfigurator
    {
        #region references
        [Header("References")]
        public RectTransform container;
		#endregion

		private GameObject currentGo;
		private GameObject prefab;

		protected override void DynamicConfigure(WindowViewConfiguration configuration)
		{
			// parameters[0] must be a GameObject whose transform is a RectTransform. The `as` cast
			// gives null for any other type.
			prefab = configuration.parameters[0] as GameObject;
            this.currentGo = GameObject.Instantiate(this.prefab, (Transform)this.container);
            ((RectTransform)this.currentGo.transform).anchoredPosition3D = ((RectTransform)this.prefab.transform).anchoredPosition3D;
            ((RectTransform)this.currentGo.transform).sizeDelta = ((RectTransform)this.prefab.transform).sizeDelta;
            ((RectTransform)this.currentGo.transform).localScale = ((RectTransform)this.prefab.transform).localScale;

            // The prefab must carry an InfoConfigurator, because InitComponent is called on it
            // without a null check.
            InfoConfigurator infoConfigurator = currentGo.GetComponent<InfoConfigurator>();
            infoConfigurator.InitComponent();
		}			
	}
}
