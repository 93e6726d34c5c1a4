/*
 * Fills the map tutorial popup from the window's parameters: index 0 holds the main text and index
 * 1 the secondary text. An empty or non-string main text hides the text, the panel image and the
 * character. An empty secondary text hides its container. A missing parameter or an unassigned
 * label leaves the related elements unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.PopUps
{
	public class MapTutorialViewConfigurator : WindowViewConfigurator
	{
		private const int TUTORIAL_TEXT_PARAM_INDEX = 0;

		private const int SECONDARY_TUTORIAL_TEXT_PARAM_INDEX = 1;

		[Space(5f)]
		[Header("References")]
		public Text tutorialText;

		public RectTransform helperHand;

		public GameObject secondaryTutorialTextContainer;

		public Text secondaryTutorialText;

		public Image c3poPanelImage;

		public GameObject c3poCharacterGameObject;

		protected override void DynamicConfigure(WindowViewConfiguration configuration)
		{
			if (!(configuration == null) && configuration.parameters != null)
			{
				if (configuration.parameters.Count > 0 && tutorialText != null)
				{
					// The as cast gives null for a non-string value, which takes the hiding
					// branch.
					string text = configuration.parameters[0] as string;
					if (!string.IsNullOrEmpty(text))
					{
						tutorialText.text = text;
						c3poPanelImage.enabled = true;
						c3poCharacterGameObject.SetActive(value: true);
						tutorialText.enabled = true;
					}
					else
					{
						c3poPanelImage.enabled = false;
						c3poCharacterGameObject.SetActive(value: false);
						tutorialText.enabled = false;
					}
				}
				if (configuration.parameters.Count > 1 && secondaryTutorialText != null && secondaryTutorialTextContainer != null)
				{
					string text2 = configuration.parameters[1] as string;
					if (!string.IsNullOrEmpty(text2))
					{
						secondaryTutorialTextContainer.SetActive(value: true);
						secondaryTutorialText.text = text2;
					}
					else
					{
						secondaryTutorialTextContainer.SetActive(value: false);
					}
				}
			}
		}
	}
}
