/*
 * Holds the settings of one tutorial view: its text, a continue button, item bundles, a
 * hand-and-hole helper with viewport position, rotation, visibility flags and scale, and an
 * optional tutorial button with its id, index, action flag and hand offset. The copy constructor
 * duplicates every field from another instance, and the character configuration uses it through
 * its base constructor.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using UnityEngine.UI;

namespace ObnoNex.UI.PopUps
{
    /// <summary>
    /// Class to store the UITutorial configuration
    /// </summary>
	public class UITutorialViewConfiguration
    {
		public string text;

		public bool hasContinueButton;
		public string[] itemBundle;


		public bool hasHoleOrHandHelper = false;

		// Binding to Hand
		public Vector3 handViewportPosition;
		public bool hideHand = false;
		public bool hideHole = false;
		/// <summary>
		/// Defaults to one on each axis rather than zero.
		/// </summary>
		public Vector2 handHoleFactorScale = Vector2.one;

		public float handRotation;


		public bool activateTutorialButtonOnInit;
		public string tutorialButtonId;
		public bool tutorialButtonIgnoreButtonAction;
		public int tutorialButtonIdIndex;

		public bool tutorialButton_hasHandHelper;
		public Vector2 tutorialButton_handOffsetPosition = Vector2.one;
		public float tutorialButton_handRotation;
	

		public UITutorialViewConfiguration ()
		{
		}


		/// <summary>
		/// Copies field by field; itemBundle is an array, so both instances share the same array,
		/// and a null other throws a NullReferenceException.
		/// </summary>
		public UITutorialViewConfiguration (UITutorialViewConfiguration other)
		{
			this.text = other.text;
			this.hasContinueButton = other.hasContinueButton;
			this.itemBundle = other.itemBundle;

			this.hasHoleOrHandHelper = other.hasHoleOrHandHelper;
			this.handViewportPosition = other.handViewportPosition;
			this.hideHand = other.hideHand;
			this.hideHole = other.hideHole;
			this.handHoleFactorScale = other.handHoleFactorScale;
			this.handRotation = other.handRotation;

			this.activateTutorialButtonOnInit = other.activateTutorialButtonOnInit;
			this.tutorialButtonId = other.tutorialButtonId;
			this.tutorialButtonIdIndex = other.tutorialButtonIdIndex;
			this.tutorialButtonIgnoreButtonAction = other.tutorialButtonIgnoreButtonAction;

			this.tutorialButton_hasHandHelper = other.tutorialButton_hasHandHelper;
			this.tutorialButton_handOffsetPosition = other.tutorialButton_handOffsetPosition;
			this.tutorialButton_handRotation = other.tutorialButton_handRotation;

		}
	}
}
