/*
 * Configures the heroic memory info pop-up. The first window parameter must be a
 * HeroicMemoryConfiguration. The view is then told whether to show its virtual payment panel. That
 * happens only when the player's farthest finished level on the current map path equals the
 * memory's level number minus two.
 */
using System.Linq;
using ElmeNex.Core;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Maps;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace ObnoNex.UI.Windows
{
	public class HeroicMemoryInfoPopUpWindowConfigurator : WindowViewConfigurator
	{
		private const int HEROIC_MEMORY_INFO_PARAM_INDEX = 0;
		private const int VIRTUAL_ITEM_POP_UP_INFO_PARAM_INDEX = 1;
		private const int NORMAL_PANEL_INDEX = 0;
		private const int VIRTUAL_PAYMENT_PANEL_INDEX = 1;
		
		protected override void DynamicConfigure(WindowViewConfiguration configuration)
		{
			HeroicMemoryInfoPopUpWindowView windowView = GetComponent<HeroicMemoryInfoPopUpWindowView>();

			if (windowView == null)
				return;
			
			
			// A missing view, an empty parameter list or a first parameter of another type leaves
			// the window unconfigured.
			if (configuration.parameters.Count <= HEROIC_MEMORY_INFO_PARAM_INDEX)
				return;
			
			HeroicMemoryConfiguration heroicMemoryInfo = configuration.parameters[HEROIC_MEMORY_INFO_PARAM_INDEX] as HeroicMemoryConfiguration;

			if (heroicMemoryInfo == null)
				return;
			
			bool showVirtualPayment = IsTimeToShowPayment(heroicMemoryInfo);

			windowView.Configure(showVirtualPayment, heroicMemoryInfo);
		}

		
		private bool IsTimeToShowPayment(HeroicMemoryConfiguration heroicMemoryConfig)
		{
			int levelNumber = heroicMemoryConfig.levelNumber;
			
			int currentLevel = Singleton<DordaTo>.Instance.memoryCard.progression.FarthestLevelFinished (Singleton<MapFSM>.Instance.pathDrawer.name, "coreMemories");
			
			// Example: a levelNumber of 12 shows payment only when the farthest finished level is
			// 10; 9 or 11 do not.
			if (currentLevel == levelNumber - 2)
				return true;

			return false;
		}
		
		public void UpdateUI()
		{
			SetUI();
		}

		private void SetUI()
		{
			SetReward();
		}

		private void SetReward()
		{
			
		}
	}
}
