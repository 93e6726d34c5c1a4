/*
 * Sets the lose popup's header text from the window context. It chooses between a TextMeshPro
 * label and a legacy Text label according to whether the current localization is Romanic, then
 * hides the label that was not used.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.PopUps
{
	public class LosePanelWindowConfigurator : WindowViewConfigurator
	{
		public TextMeshProUGUI upperText;

		public Text upperTextNonRomanic;

		public string youQuitText;

		public string outOfMovesText;

		[SerializeField]
		protected RemainGoalUIConfigurator remainGoalUIConfigurator;

		private string levelText;

		public string localization_key_level = "popup_lose_level";

		protected override void DynamicConfigure(WindowViewConfiguration conf)
		{
			// Any context other than the two lose cases leaves the key empty, and that empty key
			// is still passed to the localization lookup.
			string textKey = string.Empty;
			if (conf.Context == WindowContext.Lose_OutOfMoves)
			{
				textKey = outOfMovesText;
			}
			else if (conf.Context == WindowContext.Lose_QuitLevel)
			{
				textKey = youQuitText;
			}
			if (Singleton<DordaTo>.Instance.localization.IsRomanic)
			{
				upperText.text = Singleton<DordaTo>.Instance.localization.Get(textKey);
				upperTextNonRomanic.gameObject.SetActive(false);
			}
			else
			{
				upperTextNonRomanic.text = Singleton<DordaTo>.Instance.localization.Get(textKey);
				upperText.gameObject.SetActive(false);
			}
			base.DynamicConfigure(conf);
		}
	}
}
