/*
 * Sets the free-fall popup's goal-completed text from the game's level-completed text controller,
 * based on the current win conditions, each time the window is configured.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.PopUps
{
	public class FreeFallViewConfigurator : WindowViewConfigurator
	{
		//---------------------------------------------------------------------
		#region references
		[Space(5)]
		[Header("References")]
        public Text goalCompletedText;
		#endregion
		//---------------------------------------------------------------------

		protected override void DynamicConfigure(WindowViewConfiguration configuration)
		{
		    SetText();
		}

        protected void SetText()
        {
            // If the game instance is not valid, or its text controller or UI is missing, the
            // method returns and the text keeps its previous value.
            if(!SWGame.IsInstanceValid || SWGame.Instance.levelCompletedTextController == null || SWGame.Instance.UI == null)
            {
                return;
            }
            goalCompletedText.text = SWGame.Instance.levelCompletedTextController.GetText(SWGame.Instance.UI.CurrentWinConditions);
        }
	}
}
