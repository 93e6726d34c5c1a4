/*
 * Window view configurator for the bundle promotion popup; it adds no behaviour of its own.
 */
using UnityEngine;

public class BundlePromotionPopupViewConfigurator : WindowViewConfigurator
{
    #region Implementation

    #endregion
}
