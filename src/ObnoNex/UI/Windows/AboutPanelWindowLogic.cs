using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.Windows 
{
	public class AboutPanelWindowLogic : RenneZoWindowLogic
    {
        public const string VERSION_TRANSLATION_KEY = "popup_about_title_version_number";
        
        public Text versionNumber;

        private delegate void VisitLink();

        public void OpenCyteraWebsite()
        {
            if (!IsRestrictedProfile())
            {
                Singleton<WindowManager>.Instance.NavigateTo(WindowId.DialogPopup, 
                    new WindowViewConfiguration(
                        WindowContext.Dialog_ExitApp, 
                        new System.Collections.Generic.List<object>()
                        {
                            "cytera_website"
                        }));
            }
        }

        public void OpenCyteraTerms()
        {
            if (!IsRestrictedProfile())
            {
                Singleton<WindowManager>.Instance.NavigateTo(WindowId.DialogPopup, 
                    new WindowViewConfiguration(
                        WindowContext.Dialog_ExitApp, 
                        new System.Collections.Generic.List<object>()
                        {
                            "cytera_terms"
                        }));
            }
        }

        public void OpenCyteraPrivacy()
        {
            if (!IsRestrictedProfile())
            {
                Singleton<WindowManager>.Instance.NavigateTo(WindowId.DialogPopup, 
                    new WindowViewConfiguration(
                        WindowContext.Dialog_ExitApp, 
                        new System.Collections.Generic.List<object>()
                        {
                            "cytera_privacy"
                        }));
            }
        }

        public void OpenCyteraSupport()
        {
            if (!IsRestrictedProfile())
            {
                Singleton<WindowManager>.Instance.NavigateTo(WindowId.DialogPopup,
                    new WindowViewConfiguration(
                        WindowContext.Dialog_ExitApp,
                        new System.Collections.Generic.List<object>()
                        {
                            "cytera_support"
                        }));
            }
        }

        private bool IsRestrictedProfile()
        {
            bool isRestricted = false;

            #if UNITY_ANDROID && !UNITY_EDITOR
            AndroidJavaClass androidPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = androidPlayer.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaClass restrictionsCheckerClass = new AndroidJavaClass("com.cytera.rennezo.GetRestrictionsReceiver");
            isRestricted = restrictionsCheckerClass.CallStatic<bool>("isRestrictedProfile", activity);

            if (isRestricted)
            {
                string dialogTitle = Singleton<DordaTo>.Instance.localization.Get(
                    "restriction_open_external_link_title");

                string dialogContent = Singleton<DordaTo>.Instance.localization.Get(
                    "restriction_open_external_message");

                restrictionsCheckerClass.CallStatic("showRestrictedProfileDialog", activity, dialogTitle, dialogContent);
            }

            #endif

            return isRestricted;
        }

        protected override void WindowPreShow(Window window, bool forward)
        {
            versionNumber.text = Singleton<DordaTo>.Instance.localization.GetFormatted(VERSION_TRANSLATION_KEY, Application.version);
            
            base.WindowPreShow(window, forward);
        }

    }
}
