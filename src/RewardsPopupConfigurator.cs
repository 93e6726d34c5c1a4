/*
 * Configures the rewards popup view from the window parameters: index 0 must be the title string
 * and index 1 the list of rewards, both passed to RewardsPopupWindowView.Configure.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Maps;
using ObnoNex.RewardsSystem;
using ObnoNex.UI.Windows;
using ObnoNex.Utils;
using UnityEngine;

public class RewardsPopupConfigurator : WindowViewConfigurator
{
	protected override void DynamicConfigure(WindowViewConfiguration configuration)
	{
		string title = (string)configuration.parameters[0];
		List<Reward> rewards = (List<Reward>)configuration.parameters[1];
		GetComponent<RewardsPopupWindowView>().Configure(title, rewards);
	}
}
