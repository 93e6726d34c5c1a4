// Stand-in for the Swrve analytics and marketing SDK (SwrveComponent, SwrveSDK, SwrveConfig,
// ISwrvePushNotificationListener, Swrve.ResourceManager). Nothing reaches any server: what the game sends
// (named events, IAPs, purchases, currency given, user updates) is recorded in SwrveSDK.Sent for a test to
// read; there is no remote data, so the user resources stay empty and the resources-updated callback, run
// on the frame after Init as the SDK does once its resources are loaded, brings nothing new.
using System;
using System.Collections.Generic;
using Services;
using Swrve.ResourceManager;
using UnityEngine;

/// <summary>The SDK's settings, set in the inspector.</summary>
[Serializable]
public class SwrveConfig
{
}

public interface ISwrvePushNotificationListener
{
    void OnNotificationReceived(Dictionary<string, object> notificationJson);
    void OnOpenedFromPushNotification(Dictionary<string, object> notificationJson);
}

public class SwrveComponent : MonoBehaviour
{
    [NonSerialized]
    public SwrveSDK SDK;

    [NonSerialized]
    public SwrveConfig Config;

    public void Init(int appId, string apiKey, SwrveConfig config)
    {
        Config = config ?? new SwrveConfig();
        SDK = new SwrveSDK();
        SDK.Init(this, appId, apiKey, Config);
    }
}

public class SwrveSDK
{
    const string USER_ID_KEY = "Swrve.userId";

    /// <summary>One call the game made on the SDK: its kind ("event", "iap", "purchase", "currency_given",
    /// "user_update"), a name (event name, product, item or currency) and the values sent with it.</summary>
    public class SentCall
    {
        public string Kind;
        public string Name;
        public Dictionary<string, string> Payload;
    }

    /// <summary>What the game sent, in order.</summary>
    public readonly List<SentCall> Sent = new List<SentCall>();

    public ISwrvePushNotificationListener PushNotificationListener;

    public Action ResourcesUpdatedCallback;

    public SwrveResourceManager ResourceManager { get; private set; }

    public string UserId { get; private set; }

    public SwrveSDK()
    {
        ResourceManager = new SwrveResourceManager();
    }

    public void Init(MonoBehaviour container, int appId, string apiKey, SwrveConfig config)
    {
        // the device's Swrve user: made once, then kept
        UserId = PlayerPrefs.GetString(USER_ID_KEY);
        if (string.IsNullOrEmpty(UserId))
        {
            UserId = Guid.NewGuid().ToString();
            PlayerPrefs.SetString(USER_ID_KEY, UserId);
            PlayerPrefs.Save();
        }
        ServiceCallbacks.NextFrame(() => ResourcesUpdatedCallback?.Invoke());
    }

    public void NamedEvent(string name, Dictionary<string, string> payload = null)
    {
        Record("event", name, payload);
    }

    public void Iap(int quantity, string productId, double productPrice, string currency)
    {
        Record("iap", productId, new Dictionary<string, string>
        {
            { "quantity", quantity.ToString() },
            { "cost", productPrice.ToString(System.Globalization.CultureInfo.InvariantCulture) },
            { "local_currency", currency }
        });
    }

    public void Purchase(string item, string currency, int cost, int quantity)
    {
        Record("purchase", item, new Dictionary<string, string>
        {
            { "currency", currency }, { "cost", cost.ToString() }, { "quantity", quantity.ToString() }
        });
    }

    public void CurrencyGiven(string givenCurrency, double amount)
    {
        Record("currency_given", givenCurrency, new Dictionary<string, string>
        {
            { "given_amount", amount.ToString(System.Globalization.CultureInfo.InvariantCulture) }
        });
    }

    public void UserUpdate(Dictionary<string, string> attributes)
    {
        Record("user_update", null, attributes);
    }

    void Record(string kind, string name, Dictionary<string, string> payload)
    {
        Sent.Add(new SentCall { Kind = kind, Name = name, Payload = payload == null ? null : new Dictionary<string, string>(payload) });
    }
}

namespace Swrve.ResourceManager
{
    public class SwrveResource
    {
        public readonly Dictionary<string, string> Attributes = new Dictionary<string, string>();
    }

    /// <summary>The user's resources (A/B test items, remote values) as the server last sent them: none here.</summary>
    public class SwrveResourceManager
    {
        public Dictionary<string, SwrveResource> UserResources { get; private set; }

        public SwrveResourceManager()
        {
            UserResources = new Dictionary<string, SwrveResource>();
        }
    }
}
