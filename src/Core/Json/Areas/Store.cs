/*
 * Resolves store settings for one device from a StoreDataJson and answers lookups against the
 * result. The constructor picks a device id, finds the matching entry in devicesConfig and merges
 * it over commonConfig field by field. The merged StoreDeviceConfig is kept in
 * appliedDeviceConfig, and each lookup uses it unless the caller passes another config. Lookups
 * chain: a pop-up id leads to its paymentIds, each id to an app store or virtual payment entry,
 * and an app store payment to its virtual payment items. The StoreDataJson is held by reference,
 * so the header setters and any in-place edit of shared arrays change the caller's data too.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Json.Areas
{
    public class Store
    {
        #region consts

        private const string CONFIG_ANDROID = "Android";
        private const string CONFIG_IOS = "Ios";
        private const string CONFIG_IPAD = "Ipad";
        private const string CONFIG_IPHONE = "Iphone";
        private const string CONFIG_AMAZON = "Amazon";
        /// <summary>
        /// Prepended to payment ids by GenerateSandboxPaymentsConfig; for example coins_100 becomes
        /// test.coins_100.
        /// </summary>
        private const string SANDBOX_PAYMENTS_PREFIX = "test.";

        #endregion

        #region members
        /// <summary>
        /// Held by reference, not copied: the header setters write straight into it, and its
        /// commonConfig may itself become the applied config.
        /// </summary>
        private StoreDataJson storeData;

        /// <summary>
        /// Computed once in the constructor and never rebuilt. It is null when neither a device
        /// entry nor commonConfig exists, and the lookups that check for that then return null,
        /// false or -1.
        /// </summary>
        private StoreDeviceConfig appliedDeviceConfig;

        private bool wasDeviceConfigOverrided;
        #endregion

        #region constructor
        /// <summary>
        /// storeData must be assigned before GenerateDeviceConfig runs, because that method reads
        /// StoreConfig, which returns this field.
        /// </summary>
        public Store(StoreDataJson storeData)
        {
            this.storeData = storeData;
            appliedDeviceConfig = GenerateDeviceConfig(GetDeviceId());
        }
        #endregion

        #region properties
        public StoreDataJson StoreConfig
        {
            get { return storeData; }
        }
        public StoreDeviceConfig DeviceConfig
        {
            get { return appliedDeviceConfig; }
        }
        
        #endregion

        #region methods
        /// <summary>
        /// Every call returns the Android constant, so the constructor always looks up the
        /// devicesConfig entry whose deviceId equals Android, ignoring case.
        /// </summary>
        public string GetDeviceId ()
        {
            string id = CONFIG_ANDROID;
            return id;
        }

        /// <summary>
        /// Four outcomes: no commonConfig and no device entry gives null; only a device entry gives
        /// that entry unmerged; only commonConfig gives commonConfig itself, by reference; both
        /// give a new merged object built by ApplyConfig.
        /// </summary>
        private StoreDeviceConfig GenerateDeviceConfig(string deviceId) 
        {
            StoreDeviceConfig deviceConfig = GetDeviceConfig(deviceId);
            // ApplyConfig reads commonConfig for every field the device entry leaves unset, so a
            // missing commonConfig has to be handled here, before any merge.
            if (StoreConfig.commonConfig == null)
            {
                if (deviceConfig != null)
                {
                    Debug.LogWarning("[Store] Empty common config, apply device config.");
                    return deviceConfig;
                }
                else
                {
                    Debug.LogWarning("[Store] Wrong configuration. Empty device config.");
                    return null;
                }
            }

            if (deviceConfig == null)
                return StoreConfig.commonConfig;
            else
                return ApplyConfig(deviceConfig);
        }

        /// <summary>
        /// Builds a new StoreDeviceConfig in which each field comes from currentDeviceConfig when
        /// set and from commonConfig otherwise. Set means a non-empty deviceId, a non-null array
        /// with at least one element, or a conversion factor of 0 or more. Arrays are shared, not
        /// copied, so editing their elements edits both sources. commonConfig is only read when a
        /// fallback is needed, so it must be non-null whenever any field is unset. Example: a
        /// device entry with an empty virtualPaymentsConfig and a factor of -1 takes both from
        /// commonConfig but keeps its own appStorePaymentsConfig.
        /// </summary>
        public StoreDeviceConfig ApplyConfig(StoreDeviceConfig currentDeviceConfig)
        {
            StoreDeviceConfig applyConfig = new StoreDeviceConfig();

            applyConfig.deviceId = (String.IsNullOrEmpty(currentDeviceConfig.deviceId))? StoreConfig.commonConfig.deviceId : currentDeviceConfig.deviceId;
            applyConfig.appStorePaymentsConfig = (currentDeviceConfig.appStorePaymentsConfig != null && currentDeviceConfig.appStorePaymentsConfig.Length > 0) ? currentDeviceConfig.appStorePaymentsConfig : StoreConfig.commonConfig.appStorePaymentsConfig;
            // A negative value marks the factor as unset, so 0 counts as a real device value:
            // device 0 with common 10 gives 0.
            applyConfig.softToHardCurrencyConversionFactor = currentDeviceConfig.softToHardCurrencyConversionFactor >= 0 ? currentDeviceConfig.softToHardCurrencyConversionFactor : StoreConfig.commonConfig.softToHardCurrencyConversionFactor;
            applyConfig.virtualPaymentsConfig = (currentDeviceConfig.virtualPaymentsConfig != null && currentDeviceConfig.virtualPaymentsConfig.Length > 0) ? currentDeviceConfig.virtualPaymentsConfig : StoreConfig.commonConfig.virtualPaymentsConfig;
            applyConfig.virtualItemUnitaryCostConfig = (currentDeviceConfig.virtualItemUnitaryCostConfig != null && currentDeviceConfig.virtualItemUnitaryCostConfig.Length > 0) ? currentDeviceConfig.virtualItemUnitaryCostConfig : StoreConfig.commonConfig.virtualItemUnitaryCostConfig;
            applyConfig.appStorePopUpsConfig = (currentDeviceConfig.appStorePopUpsConfig != null && currentDeviceConfig.appStorePopUpsConfig.Length > 0) ? currentDeviceConfig.appStorePopUpsConfig : StoreConfig.commonConfig.appStorePopUpsConfig;
            applyConfig.virtualPopUpsConfig = (currentDeviceConfig.virtualPopUpsConfig != null && currentDeviceConfig.virtualPopUpsConfig.Length > 0) ? currentDeviceConfig.virtualPopUpsConfig : StoreConfig.commonConfig.virtualPopUpsConfig;

            return applyConfig;
        }

        /// <summary>
        /// Compares ids ignoring case by upper-casing both sides and skips entries with an empty
        /// id; the first match wins. An empty deviceId returns commonConfig instead, and no match
        /// or a null devicesConfig returns null.
        /// </summary>
        private StoreDeviceConfig GetDeviceConfig(string deviceId)
        {
            if (String.IsNullOrEmpty(deviceId))
                return StoreConfig.commonConfig;

            string deviceIdUpper = deviceId.ToUpper();
            
            StoreDeviceConfig deviceConfig = null;
            if (StoreConfig.devicesConfig != null)
            {
                for (int i = 0; i < StoreConfig.devicesConfig.Length; i++)
                {
                    string temp = StoreConfig.devicesConfig[i].deviceId;
                    if (String.IsNullOrEmpty(temp))
                        continue;
                    if (temp.ToUpper() == deviceIdUpper)
                    {
                        deviceConfig = StoreConfig.devicesConfig[i];
                        break;
                    }
                }
            }
            return deviceConfig;
        }
                
        /// <summary>
        /// Prepends the sandbox prefix, in place, to each non-empty id in the applied
        /// appStorePaymentsConfig and to each non-empty id listed by the app store pop-ups, so
        /// pop-up references still resolve after the rename. Virtual payments and virtual pop-ups
        /// are left unchanged. The arrays can be shared with storeData through ApplyConfig or
        /// commonConfig, so the edit reaches those objects too. If either array is null, nothing is
        /// renamed and the two sides stay consistent. Each call adds the prefix again: a becomes
        /// test.a, then test.test.a.
        /// </summary>
        private void GenerateSandboxPaymentsConfig()
        {
            if (appliedDeviceConfig == null)
                return;
            AppStorePaymentConfig[] arrAppStorePaymentConfig = appliedDeviceConfig.appStorePaymentsConfig;
            PaymentPopUpConfig[] arrPaymentPopUpConfig = appliedDeviceConfig.appStorePopUpsConfig;

            if (arrAppStorePaymentConfig == null || arrPaymentPopUpConfig == null)
                return;

            for (int i = 0; i < arrAppStorePaymentConfig.Length; i++)
            {
                AppStorePaymentConfig appStorePaymentConfig = arrAppStorePaymentConfig[i];
                if (appStorePaymentConfig == null || String.IsNullOrEmpty(appStorePaymentConfig.appStorePaymentId))
                    continue;
                appStorePaymentConfig.appStorePaymentId = SANDBOX_PAYMENTS_PREFIX + appStorePaymentConfig.appStorePaymentId;
            }

            for (int i = 0; i < arrPaymentPopUpConfig.Length; i++)
            {
                PaymentPopUpConfig popUpConfig = arrPaymentPopUpConfig[i];
                if (popUpConfig == null)
                    continue;

                string[] paymentIds = popUpConfig.paymentIds;
                if (paymentIds == null)
                    continue;

                for (int j = 0; j < paymentIds.Length; j++)
                {
                    string paymentId = paymentIds[j];
                    if (String.IsNullOrEmpty(paymentId))
                        continue;
                    paymentIds[j] = SANDBOX_PAYMENTS_PREFIX + paymentId;
                }
            }
        }

        public string GetHeaderStore()
        {
            return storeData.headerStore;
        }

        public string GetBundleHeaderStore()
        {
            return storeData.bundleHeaderStore;
        }

        /// <summary>
        /// Writes into the shared StoreDataJson, so every other holder of that object sees the new
        /// header as well.
        /// </summary>
        public void SetHeaderStore(string headerStore)
        {
            storeData.headerStore = headerStore;
        }

        public void SetBundleHeaderStore(string bundleHeaderStore)
        {
            storeData.bundleHeaderStore = bundleHeaderStore;
        }

        /// <summary>
        /// Resolves the pop-up from appStorePopUpsConfig, then maps each of its paymentIds through
        /// GetPaymentConfig, keeping pop-up order and dropping ids with no match. Example:
        /// paymentIds a, x, b with no x payment returns the configs for a and b. Null means an
        /// empty popupId, no pop-up found, or a pop-up with null paymentIds; a found pop-up with no
        /// matching ids gives an empty list. When deviceConfig is given, it replaces
        /// appliedDeviceConfig in both steps.
        /// </summary>
        public List<AppStorePaymentConfig> GetAppPaymentsConfigFromPopUp(string popupId, StoreDeviceConfig deviceConfig = null)
        {                
            if (String.IsNullOrEmpty(popupId))
                return null;
            
            PaymentPopUpConfig paymentPopupConfig;
            if (deviceConfig != null)
                paymentPopupConfig = GetPaymentPopUpConfig(popupId, deviceConfig);
            else
                paymentPopupConfig = GetPaymentPopUpConfig(popupId, appliedDeviceConfig);
            
            if (paymentPopupConfig == null)
                return null;
            
            List<AppStorePaymentConfig> appPaymentList = new List<AppStorePaymentConfig>();

            string[] paymentIds = paymentPopupConfig.paymentIds;
            if (paymentIds == null)
                return null;
            
            for (int i = 0; i < paymentIds.Length; i++)
            {
                string paymentId = paymentIds[i];
                
                AppStorePaymentConfig currentPaymentConfig = null;
                if (deviceConfig != null)
                    currentPaymentConfig = GetPaymentConfig(paymentId, deviceConfig);
                else
                    currentPaymentConfig = GetPaymentConfig(paymentId, appliedDeviceConfig);

                if (currentPaymentConfig != null)
                    appPaymentList.Add(currentPaymentConfig);
            }
            
            return appPaymentList;
        }

        /// <summary>
        /// Exact, case-sensitive match on appStorePaymentId in the chosen config, and the first
        /// match wins. Returns null for an empty id, no config or no match.
        /// </summary>
        public AppStorePaymentConfig GetAppPaymentConfig (string appStorePaymentId, StoreDeviceConfig deviceConfig = null)
        {
            if ((appliedDeviceConfig == null && deviceConfig == null) || String.IsNullOrEmpty(appStorePaymentId))
                return null;

            StoreDeviceConfig currentConfig;
            if (deviceConfig != null)
                currentConfig = deviceConfig;
            else
                currentConfig = appliedDeviceConfig;

            for (int i = 0; i < currentConfig.appStorePaymentsConfig.Length; i++)
            {
                if (currentConfig.appStorePaymentsConfig[i].appStorePaymentId == appStorePaymentId)
                    return currentConfig.appStorePaymentsConfig[i];
            }

            return null;
        }

        /// <summary>
        /// Returns a new list of the non-empty ids in array order, duplicates included, skipping
        /// null entries and empty ids. Null, rather than an empty list, means there is no config or
        /// its appStorePaymentsConfig is null.
        /// </summary>
        public List<string> GetAllAppStorePaymentIds(StoreDeviceConfig deviceConfig = null)
        {
            // This guard checks whichever config is chosen below, so the loop can rely on
            // currentConfig and its array being non-null.
            if (deviceConfig != null)
            {
                if (deviceConfig.appStorePaymentsConfig == null)
                    return null;                
            }
            else if (appliedDeviceConfig != null)
            {
                if (appliedDeviceConfig.appStorePaymentsConfig == null)
                    return null;
            }
            else
                return null;

            StoreDeviceConfig currentConfig;
            if (deviceConfig != null)
                currentConfig = deviceConfig;
            else
                currentConfig = appliedDeviceConfig;
           
            List<string> ids = new List<string>();
            
            for (int i = 0; i < currentConfig.appStorePaymentsConfig.Length; i++)
            {
                AppStorePaymentConfig AppStorePaymentConfig = currentConfig.appStorePaymentsConfig[i];
                if (AppStorePaymentConfig == null)
                    continue;

                string appstoreId = AppStorePaymentConfig.appStorePaymentId;
                if(String.IsNullOrEmpty(appstoreId))
                    continue;

                ids.Add(appstoreId);
            }

            return ids;
        }

        /// <summary>
        /// Finds the app store payment, then copies its virtualPayments into a new list. The caller
        /// may add or remove list entries without touching the config array, though the item
        /// objects themselves are shared. Returns null for an empty id or an unknown payment.
        /// </summary>
        public List<VirtualPaymentItemConfig> GetVirtualPaymentItemsFromStorePayment (string paymentId,  StoreDeviceConfig deviceConfig = null)
        {
            if (String.IsNullOrEmpty(paymentId))
                return null;

            AppStorePaymentConfig paymentConfig = null;
            if (deviceConfig != null)
                paymentConfig = GetPaymentConfig(paymentId, deviceConfig);
            else
                paymentConfig = GetPaymentConfig(paymentId, appliedDeviceConfig);

            if (paymentConfig == null)
                return null;
            
            List<VirtualPaymentItemConfig> list = new List<VirtualPaymentItemConfig>(paymentConfig.virtualPayments);
            return list;
        }

        /// <summary>
        /// Mirrors GetAppPaymentsConfigFromPopUp on the virtual side: the pop-up comes from
        /// virtualPopUpsConfig and each id is resolved in virtualPaymentsConfig, with unmatched ids
        /// dropped. Returns null for an empty id, no pop-up or null paymentIds, and otherwise a
        /// list that may be empty.
        /// </summary>
        public List<VirtualPaymentConfig> GetVirtualPaymentsConfigFromPopUp(string popupId, StoreDeviceConfig deviceConfig = null)
        {            
            if (String.IsNullOrEmpty(popupId))
                return null;
            
            PaymentPopUpConfig paymentPopupConfig = null;
            if (deviceConfig != null)
                paymentPopupConfig = GetVirtualPaymentPopUpConfig(popupId, deviceConfig);
            else
                paymentPopupConfig = GetVirtualPaymentPopUpConfig(popupId, appliedDeviceConfig);
            
            if (paymentPopupConfig == null)
                return null;
            
            List<VirtualPaymentConfig> virtualPaymentList = new List<VirtualPaymentConfig>();

            string[] paymentIds = paymentPopupConfig.paymentIds;
            if (paymentIds == null)
                return null;
            
            for (int i = 0; i < paymentIds.Length; i++)
            {
                VirtualPaymentConfig virtualPaymentConfig;
                if (deviceConfig != null)
                    virtualPaymentConfig = GetVirtualPaymentConfig(paymentIds[i], deviceConfig);
                else
                    virtualPaymentConfig = GetVirtualPaymentConfig(paymentIds[i], appliedDeviceConfig);
                if (virtualPaymentConfig != null)
                    virtualPaymentList.Add(virtualPaymentConfig);
            }

            return virtualPaymentList;
        }

        /// <summary>
        /// Searches the virtualPopUpsConfig of deviceConfig if given, otherwise that of
        /// appliedDeviceConfig. Returns null when neither config exists or popupId is empty.
        /// </summary>
        public PaymentPopUpConfig GetVirtualPaymentPopUpConfig(string popupId, StoreDeviceConfig deviceConfig = null)
        {
            if ((appliedDeviceConfig == null && deviceConfig == null) || String.IsNullOrEmpty(popupId))
                return null;

            if (deviceConfig != null)
                return GetPaymentPopUpConfig(deviceConfig.virtualPopUpsConfig, popupId);
            return GetPaymentPopUpConfig(appliedDeviceConfig.virtualPopUpsConfig, popupId);
        }

        /// <summary>
        /// Linear search of virtualPaymentsConfig for an exact id match, skipping null entries; the
        /// first match is returned.
        /// </summary>
        public VirtualPaymentConfig GetVirtualPaymentConfig(string virtualPaymentId, StoreDeviceConfig deviceConfig = null)
        {
            if ((appliedDeviceConfig == null && deviceConfig == null) || String.IsNullOrEmpty(virtualPaymentId))          
                return null;

            StoreDeviceConfig currentConfig;
            if (deviceConfig != null)
                currentConfig = deviceConfig;
            else
                currentConfig = appliedDeviceConfig;
            
            for (int i = 0; i < currentConfig.virtualPaymentsConfig.Length; i++)
            {
                VirtualPaymentConfig virtualPaymentConfig = currentConfig.virtualPaymentsConfig[i];
                if (virtualPaymentConfig == null)
                    continue;
                if (virtualPaymentConfig.virtualPaymentId == virtualPaymentId)
                {
                    return virtualPaymentConfig;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Returns the isFree flag of the first payment whose id matches exactly, so false covers
        /// both a priced payment and an unknown one. A null from GetAppPaymentConfig tells the two
        /// apart.
        /// </summary>
        public bool IsFree(string appStorePaymentId, StoreDeviceConfig deviceConfig = null)
        {
            if ((appliedDeviceConfig == null && deviceConfig == null) || String.IsNullOrEmpty(appStorePaymentId))
                return false;

            StoreDeviceConfig currentConfig;
            if (deviceConfig != null)
                currentConfig = deviceConfig;
            else
                currentConfig = appliedDeviceConfig;

            for (int i = 0; i < currentConfig.appStorePaymentsConfig.Length; i++)
            {
                if (currentConfig.appStorePaymentsConfig[i].appStorePaymentId == appStorePaymentId)
                {
                    if (currentConfig.appStorePaymentsConfig[i].isFree)
                        return true;
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Searches the app store pop-ups. It differs from the array overload below only in
        /// argument order, which is how the compiler picks between them: (string,
        /// StoreDeviceConfig) here, (array, string) there.
        /// </summary>
        private PaymentPopUpConfig GetPaymentPopUpConfig(string popupId, StoreDeviceConfig deviceConfig)
        {
            if (deviceConfig == null || String.IsNullOrEmpty(popupId))
                return null;

            return GetPaymentPopUpConfig(deviceConfig.appStorePopUpsConfig, popupId);
        }

        /// <summary>
        /// Private counterpart of GetAppPaymentConfig, used by the pop-up and virtual-item lookups.
        /// It skips null entries and expects the caller to have already chosen deviceConfig.
        /// </summary>
        private AppStorePaymentConfig GetPaymentConfig(string paymentId, StoreDeviceConfig deviceConfig)
        {
            if (deviceConfig == null || String.IsNullOrEmpty(paymentId))
                return null;

            for (int i = 0; i < deviceConfig.appStorePaymentsConfig.Length; i++)
            {
                AppStorePaymentConfig paymentConfig = deviceConfig.appStorePaymentsConfig[i];
                if (paymentConfig == null)
                    continue;
                if (paymentConfig.appStorePaymentId == paymentId)
                {
                    return paymentConfig;
                }
            }
            return null;
        }

        /// <summary>
        /// Shared by both pop-up kinds: exact popUpId match, first match wins, null entries
        /// skipped, and null for a null array or an empty id.
        /// </summary>
        private PaymentPopUpConfig GetPaymentPopUpConfig(PaymentPopUpConfig[] popUpsConfig, string popupId)
        {
            if (String.IsNullOrEmpty(popupId) || popUpsConfig == null)
                return null;

            for (int i = 0; i < popUpsConfig.Length; i++)
            {
                PaymentPopUpConfig popUpConfig = popUpsConfig[i];
                if (popUpConfig == null)
                    continue;
                if (popUpConfig.popUpId == popupId)
                {
                    return popUpConfig;
                }
            }
            return null;
        }

        /// <summary>
        /// Scans only appliedDeviceConfig's virtual pop-ups, whatever other configs exist, and
        /// collects the ids that begin with root. Example: root shop matches shop and shop_lives
        /// but not main_shop. Returns null only for an empty root; no matches gives an empty list.
        /// </summary>
        public List<string> GetVirtualPopUpIdsWithRoot(string root)
        {
            if (String.IsNullOrEmpty(root))
                return null;

            List<string> popupIds = new List<string>();

            for (int i = 0; i < appliedDeviceConfig.virtualPopUpsConfig.Length; i++)
            {
                PaymentPopUpConfig popUpConfig = appliedDeviceConfig.virtualPopUpsConfig[i];
                if (popUpConfig == null)
                    continue;
                string popUpId = popUpConfig.popUpId;
                if (String.IsNullOrEmpty(popUpId))
                    continue;
                if (popUpId.StartsWith(root))
                {
                    popupIds.Add(popUpId);
                }
            }
            return popupIds;
        }

        /// <summary>
        /// -1 means not configured: it is returned when there is no applied config or no entry for
        /// virtualItemId. The first matching entry wins.
        /// </summary>
        public int GetUnitaryCost(VirtualItemData.VirtualItemIds virtualItemId)
        {
            if (appliedDeviceConfig == null)
                return -1;

            for (int i = 0; i < appliedDeviceConfig.virtualItemUnitaryCostConfig.Length; i++)
            {
                VirtualItemUnitaryCost vic = appliedDeviceConfig.virtualItemUnitaryCostConfig[i];
                if (vic.virtualItemId == virtualItemId)
                    return vic.unitaryCost;
            }
            return -1;
        }

        /// <summary>
        /// Returns -1 when there is no applied config. After an ApplyConfig merge, the value is the
        /// device factor if that was 0 or more, otherwise the common one.
        /// </summary>
        public float GetSoftToHardCurrencyConversionFactor()
        {
            if (appliedDeviceConfig == null)
                return -1;
            return appliedDeviceConfig.softToHardCurrencyConversionFactor;
        }
        #endregion
    }
}
