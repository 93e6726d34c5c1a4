/*
 * Turns on localized logos. Every mapping whose language name matches the system language reported
 * by the DordaTo singleton activates the logo at that mapping's index.
 */
using Core.Json;
using ObnoNex.AppManager;
using UnityEngine;



using System;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;

public class LogoSelectorAction : AbstractPromotionAction
{	
	[Serializable]
	public class LogosByLocalization
	{
		public Localization.ForceLanguagesEnum language;
		public int index;
	}

	[Header("References")]
	public GameObject[] logos;

	[Header("Setting")]
	public LogosByLocalization[] logosByLocalization;

	public override void InitComponent(SwrvePromotionJson _promotion)
	{
		for(int i = 0 ; i < logosByLocalization.Length ; i ++)
		{
			// The enum is compared by its ToString name, so the system language string must equal
			// the member name exactly. This method only activates logos; any left active earlier
			// stay active.
			if(Singleton<DordaTo>.Instance.localization.systemLanguage == logosByLocalization[i].language.ToString())
			{
				logos[logosByLocalization[i].index].SetActive(true);
			}
		}		
	}
}
