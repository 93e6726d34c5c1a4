/*
 * Handles an age-entry keypad window. Digits come from on-screen buttons or the keyboard and build
 * a string of up to three digits in the display text. Backspace removes the last digit, and Enter
 * submits the entry. An accepted age is stored on the user and saved; then the window closes and
 * the "1_Main" scene loads in portrait. The intro button can be pressed only while the display
 * holds at least one digit.
 */
using UnityEngine;
using UnityEngine.UI;
using ElmeNex.Core.Utils;
using ElmeNex.Core;
using ObnoNex.AppManager;

namespace ObnoNex.UI.Windows
{
	public class AgeConfirmWindowLogic : WindowLogic
	{
		public Text display;
		public Button[] numericButtons;
		public Button backButton;
		public Button introButton;

		private void OnEnable ()
		{
			// Each time the window opens, the entry starts empty and the intro button is disabled.
			display.text = string.Empty;
			CheckIntroButtonEnabled ();
		}

		private void Update ()
		{
			// The key codes represent the integers from 0 to 9 on the numpad then repeated for the top row.
			if (Input.GetKeyDown (KeyCode.Keypad0) || Input.GetKeyDown (KeyCode.Alpha0))
			{
				EnterNumber (0);
			}
			else if (Input.GetKeyDown (KeyCode.Keypad1) || Input.GetKeyDown (KeyCode.Alpha1))
			{
				EnterNumber (1);
			}
			else if (Input.GetKeyDown (KeyCode.Keypad2) || Input.GetKeyDown (KeyCode.Alpha2))
			{
				EnterNumber (2);
			}
			else if (Input.GetKeyDown (KeyCode.Keypad3) || Input.GetKeyDown (KeyCode.Alpha3))
			{
				EnterNumber (3);
			}
			else if (Input.GetKeyDown (KeyCode.Keypad4) || Input.GetKeyDown (KeyCode.Alpha4))
			{
				EnterNumber (4);
			}
			else if (Input.GetKeyDown (KeyCode.Keypad5) || Input.GetKeyDown (KeyCode.Alpha5))
			{
				EnterNumber (5);
			}
			else if (Input.GetKeyDown (KeyCode.Keypad6) || Input.GetKeyDown (KeyCode.Alpha6))
			{
				EnterNumber (6);
			}
			else if (Input.GetKeyDown (KeyCode.Keypad7) || Input.GetKeyDown (KeyCode.Alpha7))
			{
				EnterNumber (7);
			}
			else if (Input.GetKeyDown (KeyCode.Keypad8) || Input.GetKeyDown (KeyCode.Alpha8))
			{
				EnterNumber (8);
			}
			else if (Input.GetKeyDown (KeyCode.Keypad9) || Input.GetKeyDown (KeyCode.Alpha9))
			{
				EnterNumber (9);
			}
			else if (Input.GetKeyDown (KeyCode.Backspace))
			{
				Erase ();
			}
			else if (Input.GetKeyDown (KeyCode.KeypadEnter) || Input.GetKeyDown (KeyCode.Return))
			{
				Enter ();
			}
		}

		public void EnterNumber(int number)
		{
			// The three-character limit caps input at 999. Extra digits are ignored, but the
			// button state is still refreshed.
			if (display.text.Length < 3)
			{
				display.text += number.ToString();
			}
			
			CheckIntroButtonEnabled ();
		}

		public void Erase()
		{
			if (display.text.Length > 0)
			{
				display.text = display.text.Remove(display.text.Length - 1);
			}

			CheckIntroButtonEnabled ();
		}

		public void Enter()
		{
			if (display.text.Length <= 0)
			{
				return;
			}
			
			// In this class the text only gets digits from EnterNumber, so one to three digits
			// parse to a value from 0 to 999.
			int age = int.Parse (display.text);
			// Example: "0" or "150" returns and leaves the entry in place, while "35" is accepted.
			if (age <= 0 || age > 100)
			{
				return;
			}

			Singleton<DordaTo>.Instance.memoryCard.user.SetAge(age);
			Save();
			Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
			Menu.Loading.LoadingScreen.Instance.LoadScene("1_Main", ScreenOrientation.Portrait, -1, true);
		}

		private void CheckIntroButtonEnabled()
		{
			if (display.text.Length <= 0)
			{
				introButton.interactable = false;
			}
			else
			{
				introButton.interactable = true;
			}
		}

		private void Save()
		{
			Singleton<DordaTo>.Instance.SaveGame();
		}
	}
}
