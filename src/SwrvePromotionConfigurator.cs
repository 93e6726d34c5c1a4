/*
 * A configurator component that exposes a list of promotion JSON entries in the Inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using Core.Json;


public class SwrvePromotionConfigurator : AbstractConfigurator
{
	[Space(5)]
	public List<SwrvePromotionJson> swrvePromotions;
}
