/*
 * Shows a promotion countdown. InitComponent parses the second entry of the promotion's time array
 * into time. Update converts that time to seconds and formatted text every frame and copies it to
 * the optional shadow label.
 */
using Core.Json;
using UnityEngine;



using System;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;

public class UpdateTimeAction : AbstractPromotionAction
{	
	[Header("References")]
	public LocalizeNonRomanicSelector timerCounter;
	public LocalizeNonRomanicSelector timerCounterShadow;

	DateTime time = new System.DateTime();
	int seconds;

	public override void InitComponent(SwrvePromotionJson _promotion)
	{
		if (_promotion != null)
		{
			// The time array needs at least two entries. On a failed parse, or with null
			// promotion, time holds DateTime.MinValue.
			DateTime.TryParse(_promotion.time[1], out time);
		}
	}

	public void Update()
	{
		seconds = Singleton<RenneZoUtils>.Instance.GetSeconds(time);
		timerCounter.text = Singleton<RenneZoUtils>.Instance.GetPromotionStringFromSeconds(seconds);

		if (timerCounterShadow != null)
			timerCounterShadow.text = timerCounter.text;
	}
}
