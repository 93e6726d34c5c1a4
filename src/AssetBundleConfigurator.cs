/*
 * Holds asset bundle settings in one public field, set five pixels apart in Unity's Inspector.
 */
using UnityEngine;
using Core.Json;

public class AssetBundleConfigurator : AbstractConfigurator
{
    [Space(5)]
    public AssetsBundleJson assetsBundles;
}
