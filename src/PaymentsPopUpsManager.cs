/*
 * Opens the store, purchase-result, connection and notification pop-ups through the shared window
 * manager, and turns window closings back into its own events. Every public Show method that opens
 * a window first removes the internet-check input lock. For pop-ups with a close event, a handler
 * is subscribed to a static window-exit event just before navigating. That handler unsubscribes
 * itself once the matching window id exits and then raises the event; OnDestroy also removes all
 * of them. Virtual store pop-ups pick their window from the popUpsWindowConfig table, and the
 * chosen id is kept in lastWindowId so the exit handler and CloseVirtualStorePopUp can recognise
 * that window.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ObnoNex.UI.Windows;
using ElmeNex.Core.Utils;
using ObnoNex.UI.Windows.Store;
using ElmeNex.Core;
using ObnoNex.AppManager;
using Core.Json;

/// <summary>
/// One inspector-set row mapping a pop-up id to the window that shows it.
/// </summary>
[System.Serializable]
public class WindowIdByPopUpId
{
    public string popUpId;
    /// <summary>
    /// When true, the row matches any pop-up id that begins with popUpId; otherwise only an
    /// identical id matches.
    /// </summary>
    public bool startsWithPopUpId = false;
    public WindowId windowId;
}

/// <summary>
/// This class handle the pop ups that show all the virtual items in the gems store
/// </summary>
public class PaymentsPopUpsManager : MonoBehaviour
{
    public WindowIdByPopUpId[] popUpsWindowConfig;

    /// <summary>
    /// Window id of the most recently launched virtual store pop-up; launching another one replaces
    /// it before the first has closed.
    /// </summary>
    private WindowId lastWindowId;

    #region Callbacks
    public event Action OnStoreOpened;
    public event Action OnStoreClosed;
    public event Action OnVirtualStoreClosed;
    public event Action OnDialogOkClosed;
    public event Action OnInAppNotifyClosed;
    #endregion

    #region ShowPopUps methods

    public string shopInfotitleText = "SHOP INFO";

    public string shopErrorText = "Shop Error!";

    public string purchaseOkText = "Thanks for your purchase!";

    /// <summary>
    /// Used as a string.Format pattern with the item name as argument {0}; the default text has no
    /// placeholder, so the name does not appear in it.
    /// </summary>
    public string virtualPurchaseDescriptionText = "Purchase successful!";

    public string defaultVirtualItemName = "purchase";

    /// <summary>
    /// The window events are static and outlive this component, so every handler this class may
    /// have added is removed here; removing a handler that was never added has no effect.
    /// </summary>
    private void OnDestroy()
    {
        RenneZoWindowLogic.OnExit -= HandleDialogOkOnExit;

        RenneZoWindowLogic.OnExit -= HandleVirtualStoreOnExit;
        StoreWindowLogic.OnStoreClosed -= HandleOnStoreClosed;

        RenneZoWindowLogic.OnExit -= HandleOnExitInApp;
    }

    public void ShowInAppNotifyPopUp()
    {
        // HandleOnExitInApp removes itself after the InAppNotify window exits, so each call is
        // matched by one OnInAppNotifyClosed.
        RenneZoWindowLogic.OnExit += HandleOnExitInApp;

        Singleton<InputManager>.Instance.RemoveLockContext(InputManagerLockContext.CheckingInternet);
        Singleton<WindowManager>.Instance.NavigateTo(WindowId.InAppNotify, null);
    }

    public void ShowAppStorePopUp(string popUpId, List<AppStorePopUpItemInfo> itemsInfo)
    {
        // An empty id or an empty item list opens nothing but still raises OnStoreClosed, so
        // listeners get the same close signal as after a real store visit.
        if (string.IsNullOrEmpty(popUpId) || itemsInfo == null || itemsInfo.Count <= 0)
        {
            if (OnStoreClosed != null)
            {
                OnStoreClosed();
            }
            return;
        }

        LaunchShopPopUp(itemsInfo);
    }

    public void ShowVirtualStorePopUp(string popUpId, VirtualStorePopUpInfo popupInfo)
    {
        // Unlike the app-store case, an invalid request returns without raising any event.
        if (string.IsNullOrEmpty(popUpId) || popupInfo == null || popupInfo.itemsInfo == null ||
            popupInfo.itemsInfo.Count <= 0)
        {
            return;
        }

        LaunchVirtualShopPopUp(popUpId, popupInfo);
    }

    public void ShowBuySoftCoinPopUp(BuySoftCoinPopupInfo popupInfo)
    {
        if (popupInfo == null)
        {
            return;
        }

        WindowViewConfiguration windowViewConfiguration = new WindowViewConfiguration(
            new List<object>()
            {
                popupInfo
            });

        Singleton<InputManager>.Instance.RemoveLockContext(InputManagerLockContext.CheckingInternet);
        Singleton<WindowManager>.Instance.NavigateTo(WindowId.BuySoftCoinPopup, windowViewConfiguration);
    }

    public void CloseVirtualStorePopUp()
    {
        // Goes back only when the top pop-up is the window last opened as a virtual store, so a
        // different pop-up on top is left open.
        if (Singleton<WindowManager>.Instance.IsReady &&
            Singleton<WindowManager>.Instance.CurrentPopup != null &&
            Singleton<WindowManager>.Instance.CurrentPopup.WindowId == lastWindowId)
        {
            Singleton<WindowManager>.Instance.Back(true);
        }
    }

    public void CloseCurrentPopUp()
    {
        // Closes whatever pop-up is on top, if the window manager is ready.
        if (Singleton<WindowManager>.Instance.IsReady && Singleton<WindowManager>.Instance.CurrentPopup != null)
        {
            Singleton<WindowManager>.Instance.Back(true);
        }
    }

    public void ShowStoreErrorPopUp()
    {
        LaunchShopInfoPopUp(shopErrorText);
    }

    public void ShowAppStorePurchaseOkPopUp()
    {
        LaunchShopInfoPopUp(purchaseOkText);
    }

    public void ShowVirtualPurchaseOkPopUp(string virtualItemName)
    {
        string itemName = virtualItemName;
        // A null or empty name falls back to defaultVirtualItemName, so null becomes "purchase".
        if (string.IsNullOrEmpty(itemName))
        {
            itemName = defaultVirtualItemName;
        }

        string[] paramsToFormat = new string[] { itemName };

        LaunchShopInfoPopUp(virtualPurchaseDescriptionText, paramsToFormat, waitForNoPopUps: true);
    }

    public void ShowInternetConnectionErrorPopUp()
    {
        Singleton<InputManager>.Instance.RemoveLockContext(InputManagerLockContext.CheckingInternet);
        Singleton<WindowManager>.Instance.NavigateTo(WindowId.ConnectionLostPopup, null);
    }
    #endregion

    /// <summary>
    /// Opens the shop pop up
    /// </summary>
    private void LaunchShopPopUp(List<AppStorePopUpItemInfo> itemsInfo)
    {
        // The headers come from the store configuration by default. An active promotion with a
        // non-empty headerStore replaces both headers together, even when its bundle text is
        // empty.
        string header = Singleton<ObnoNex.AppManager.DordaTo>.Instance.configuration.store.GetHeaderStore();
        string bundleHeader = Singleton<ObnoNex.AppManager.DordaTo>.Instance.configuration.store.GetBundleHeaderStore();

        if (Singleton<ObnoNex.AppManager.DordaTo>.Instance.promotionsController.HasPromotion)
        {
            Core.Json.SwrvePromotionJson promotion =
                Singleton<ObnoNex.AppManager.DordaTo>.Instance.promotionsController.CurrentPromotion;

            if (!string.IsNullOrEmpty(promotion.headerStore))
            {
                header = promotion.headerStore;
                bundleHeader = promotion.bundle;
            }
        }

        WindowViewConfiguration windowViewConfiguration = new WindowViewConfiguration(
            new List<object>()
            {
                itemsInfo,
                header,
                bundleHeader
            });


        // Subscribed before navigating. HandleOnStoreClosed removes itself on the first close, so
        // each launch produces exactly one OnStoreClosed.
        StoreWindowLogic.OnStoreClosed += HandleOnStoreClosed;

        Singleton<InputManager>.Instance.RemoveLockContext(InputManagerLockContext.CheckingInternet);
        Singleton<WindowManager>.Instance.NavigateTo(WindowId.ShopPopup, windowViewConfiguration);

        // OnStoreOpened fires right after navigation is requested, not when the window finishes
        // opening.
        if (OnStoreOpened != null)
        {
            OnStoreOpened();
        }
    }

    private void HandleOnStoreClosed()
    {
        StoreWindowLogic.OnStoreClosed -= HandleOnStoreClosed;
        if (OnStoreClosed != null)
        {
            OnStoreClosed();
        }
    }

    /// <summary>
    /// Show the pop up for store or purchase errors
    /// </summary>
    /// <param name="text">The text message</param>
    private void LaunchShopInfoPopUp(string text, string[] paramsToFormat = null, bool waitForNoPopUps = false)
    {
        string finalText = text;

        // With parameters, text is a format pattern; for example "Got {0}!" with { "Gems" } gives
        // "Got Gems!". Without parameters, the text is used as is.
        if (paramsToFormat != null)
        {
            finalText = string.Format(text, paramsToFormat);
        }

        // Title first, then the message.
        WindowViewConfiguration windowViewConfiguration = new WindowViewConfiguration(
            new List<object>()
        {
            shopInfotitleText,
            finalText
        });

        RenneZoWindowLogic.OnExit += HandleDialogOkOnExit;
        Singleton<InputManager>.Instance.RemoveLockContext(InputManagerLockContext.CheckingInternet);

        if (waitForNoPopUps)
        {
            Singleton<WindowManager>.Instance.NavigateTo(WindowId.DialogOkPopup, windowViewConfiguration);
        }
        else
        {
            Singleton<WindowManager>.Instance.NavigateTo(WindowId.DialogOkPopup, windowViewConfiguration);
        }
    }

    /// <summary>
    /// Reacts to any DialogOk exit, including one opened elsewhere, and ignores exits of other
    /// windows.
    /// </summary>
    private void HandleDialogOkOnExit(WindowId windowId)
    {
        if (windowId == WindowId.DialogOkPopup)
        {
            RenneZoWindowLogic.OnExit -= HandleDialogOkOnExit;

            if (OnDialogOkClosed != null)
            {
                OnDialogOkClosed();
            }
        }
    }

    /// <summary>
    /// Opens the Virtual shop pop up
    /// </summary>
    private void LaunchVirtualShopPopUp(string popUpId, VirtualStorePopUpInfo popupInfo)
    {
        if (popupInfo == null)
        {
            return;
        }

        // Ids with no row in the table fall back to BuyBoosterPopup.
        WindowId windowId = GetWindowIdFromPopUpId(popUpId);

        if (windowId == WindowId.None)
        {
            windowId = WindowId.BuyBoosterPopup;
        }

        WindowViewConfiguration windowViewConfiguration = new WindowViewConfiguration(
            new List<object>() { popupInfo });

        RenneZoWindowLogic.OnExit += HandleVirtualStoreOnExit;
        // Stored before navigating so that HandleVirtualStoreOnExit compares against this pop-up's
        // window.
        lastWindowId = windowId;

        Singleton<InputManager>.Instance.RemoveLockContext(InputManagerLockContext.CheckingInternet);
        Singleton<WindowManager>.Instance.NavigateTo(windowId, windowViewConfiguration);
    }

    private void HandleVirtualStoreOnExit(WindowId windowId)
    {
        if (windowId == lastWindowId)
        {
            RenneZoWindowLogic.OnExit -= HandleVirtualStoreOnExit;

            if (OnVirtualStoreClosed != null)
            {
                OnVirtualStoreClosed();
            }
        }
    }

    private void HandleOnExitInApp(WindowId windowId)
    {
        if (windowId == WindowId.InAppNotify)
        {
            RenneZoWindowLogic.OnExit -= HandleOnExitInApp;

            if (OnInAppNotifyClosed != null)
            {
                OnInAppNotifyClosed();
            }
        }
    }

    /// <summary>
    /// Rows are checked in array order and the first match wins, whether it is a prefix or an exact
    /// match. A prefix row "SoftLose" matches "SoftLose_2", while an exact row matches only
    /// identical text. The method returns None for an empty id, a missing table, or no match.
    /// </summary>
    private WindowId GetWindowIdFromPopUpId(string popUpId)
    {
        if (string.IsNullOrEmpty(popUpId) || popUpsWindowConfig == null)
        {
            return WindowId.None;
        }

        for (int i = 0; i < popUpsWindowConfig.Length; ++i)
        {
            if (popUpsWindowConfig[i].startsWithPopUpId && popUpId.StartsWith(popUpsWindowConfig[i].popUpId))
            {
                return popUpsWindowConfig[i].windowId;
            }

            if (popUpsWindowConfig[i].popUpId == popUpId)
            {
                return popUpsWindowConfig[i].windowId;
            }
        }

        return WindowId.None;
    }
}
