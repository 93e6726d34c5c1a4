/*
 * Runs the yes and no buttons of a two-choice dialog and picks each action from the context in the
 * window's configuration. Each button first does its context action, such as storing a link,
 * leaving or retrying the level, or reverting the match-3 state and turning touches back on. It
 * then navigates back and raises its static clicked event with the window id. Link choices are
 * stored as a pending action that runs only in WindowHidden, after the dialog is hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using ElmeNex.Core;
using ElmeNex.Core.Utils;

using ObnoNex.Utils;

namespace ObnoNex.UI.Windows
{
	public class DialogPanelWindowLogic : RenneZoWindowLogic
	{
		#region VARS

		/// <summary>
		/// Set by ExitApp and cleared by WindowHidden when it runs.
		/// </summary>
		private System.Action pendingAction = null;
		private System.Action pendingExitAction = null;
        public static Action<WindowId> OnNoButtonClicked;
        public static Action<WindowId> OnYesButtonClicked;

        #endregion

		#region API

		public DialogPanelWindowLogic ()
		{
		}
        #endregion

        #region WINDOW_MEHTODS

        #region BUTTONS

        public void YesButtonAction ()
		{
			// Contexts not listed here only navigate back and raise the event.
			switch(Window.WindowViewConfigurator.Configuration.Context)
			{
				case WindowContext.Dialog_ExitApp:
					// The first parameter is the key of the link to open later.
					ExitApp(Window.WindowViewConfigurator.Configuration.parameters[0] as string);
					break;
				case WindowContext.Dialog_QuitLevel:
					QuitLevel(string.Empty);
					break;
				// On the no-match dialog, Yes returns the match-3 state machine to its previous
				// state when a logic exists.
				case WindowContext.Dialog_NoPossibleMatchedFound:
					if (Match3Manager.Instance.logic != null) 
					{
						Match3Manager.Instance.logic.fsm.RevertToPreviousState();
					}
					break;
                // The reload happens only through ExecuteIfHasLives, which also sets the restart
                // flag on the blackboard.
                case WindowContext.Dialog_RetryLevel:
				    {
				        RetryLevel();
				    }

                    break;
                case WindowContext.Dialog_QuitApp:
                {
				        Application.Quit();
                        break;
                }
            }

                
			// Every context ends here: navigate back, then notify listeners with this window's id.
			WindowManager.Instance.Back (true,NavigationActionPriority.ExecuteIfReady);

            if (OnYesButtonClicked != null)
            {
                OnYesButtonClicked(Window.WindowId);
            }
        }

		public void NoButtonAction ()
		{
			switch(Window.WindowViewConfigurator.Configuration.Context)
			{
				case WindowContext.Dialog_ExitApp:
					break;
				// No on the quit or retry dialogs resumes play: the match-3 state reverts, and
				// touches are turned back on when BradeVan exists.
				case WindowContext.Dialog_QuitLevel: 
					if (Match3Manager.Instance.logic != null) 
					{
						Match3Manager.Instance.logic.fsm.RevertToPreviousState();
					}

					if (BradeVan.IsInstanceValid) 
					{
						BradeVan.Instance.EnableTouches (true);
					}

					break;
				// On the no-match dialog, No leaves the level.
				case WindowContext.Dialog_NoPossibleMatchedFound:
					QuitLevel(string.Empty);
					break;
                case WindowContext.Dialog_RetryLevel:

                    if (Match3Manager.Instance.logic != null)
                    {
                        Match3Manager.Instance.logic.fsm.RevertToPreviousState();
                    }

                    if (BradeVan.IsInstanceValid)
                    {
                        BradeVan.Instance.EnableTouches(true);
                    }
                    break;
            }

			WindowManager.Instance.Back (true,NavigationActionPriority.ExecuteIfReady);

		    if (OnNoButtonClicked != null)
		    {
		        OnNoButtonClicked(Window.WindowId);
		    }
        }

        #endregion

        #region SPECIAL_ACTIONS

        public void ExitApp (string actionKey)
		{
			// An unknown key leaves pendingAction as it was, so nothing new is queued for hiding.
			switch (actionKey) 
			{
				case "cytera_website": 
					pendingAction = () => { RenneZoUtils.Instance.OpenCyteraWebsite (); };
					break;
				case "cytera_terms": 
					pendingAction = () => { RenneZoUtils.Instance.OpenCyteraTermsOfUse (); };
					break;
				case "cytera_privacy": 
					pendingAction = () => { RenneZoUtils.Instance.OpenCyteraPrivacyPolicy (); };
					break;
				case "cytera_support": 
					pendingAction = () => { RenneZoUtils.Instance.OpenCyteraCostumerSupport (); };
					break;
			}
		}

        public void RetryLevel()
        {
            Singleton<RenneZoUtils>.Instance.ExecuteIfHasLives(() =>
			{
				blackBoard.BlackBoard.Instance.isRestart = true;
		
				ObnoNex.Menu.Loading.LoadingScreen.Instance.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, UnityEngine.Screen.orientation);

			});
        }

        public void QuitLevel (string actionKey)
		{
			// If a life was already used, the lose pop-up opens with the current level as its only
			// parameter; otherwise the player goes straight back to the droid bay.
			if(Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.Logic.LifeConsumed) 
			{
				List<object> parameters = new List<object>();
				parameters.Add(blackBoard.BlackBoard.Instance.Level);

				WindowManager.Instance.NavigateTo(WindowId.LosePopup, new WindowViewConfiguration(WindowContext.Lose_QuitLevel, parameters), NavigationActionPriority.ExecuteWhenReady);
			}
			else 
			{
				Singleton<RenneZoUtils>.Instance.GoToDroidBayFromGame ();
			}
		}
		#endregion

		#region OVERRIDES

		protected override void WindowHidden (global::Window window)
		{
			// The pending action runs before the base hide handler.
			if (pendingAction != null) 
			{
				// The stored action is cleared before it runs, so it runs only once.
				System.Action action = pendingAction;
				pendingAction = null;
				action ();
			}

			base.WindowHidden (window);
		}

		#endregion

        #endregion
    }
}
