/*
 * Holds serializable groups of UI references for the heroic memory info view. CheckBoxGoals shows
 * exactly one of its two check marks. It writes goal text and width to the TextMeshPro field when
 * the localization is Romanic, and to the plain Text field otherwise.
 */
using System;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.Windows
{
	[Serializable]
	public class HeroicMemoryInfoViewReferences
	{
		public GameObject panelGameObject;
		public Text loreText;
	}

	[Serializable]
	public class CheckBoxGoals
	{
		public TMPro.TextMeshProUGUI goalText;
		public Text goalTextNonRomanic;
		public GameObject successGoalCheck;
		public GameObject nonSuccessGoalCheck;
		public Image icon;

		public void CheckGoal(bool isChecked)
		{
			successGoalCheck.SetActive(isChecked);
			nonSuccessGoalCheck.SetActive(!isChecked);
		}

		public void SetText(string text)
		{
			if (Singleton<DordaTo>.Instance.localization.IsRomanic)
			{
				this.goalText.text = text;
				// The unused text object is hidden so only one of the two fields is ever visible
				// for a goal.
				this.goalTextNonRomanic.gameObject.SetActive(false);
			}
			else
			{
				this.goalTextNonRomanic.text = text;
				this.goalText.gameObject.SetActive(false);
			}
		}

		public void SetSizeText(float size)
		{
			if (Singleton<DordaTo>.Instance.localization.IsRomanic)
			{
				// Only the width changes; the height is kept from the current sizeDelta.
				this.goalText.rectTransform.sizeDelta = new Vector2(size, this.goalText.rectTransform.sizeDelta.y);
			}
			else
			{
				this.goalTextNonRomanic.rectTransform.sizeDelta = new Vector2(size, this.goalTextNonRomanic.rectTransform.sizeDelta.y);
			}
		}
	}
}
