/*
 * Window view configurator for the power-up unlocked popup; its DynamicConfigure override calls
 * the base version and adds nothing of its own.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.UI.Windows;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.PopUps
{
	public class PowerUpUnlockedPopupViewConfigurator : WindowViewConfigurator
	{
		protected override void DynamicConfigure(WindowViewConfiguration configuration)
		{
			base.DynamicConfigure(configuration);
		}
	}
}
