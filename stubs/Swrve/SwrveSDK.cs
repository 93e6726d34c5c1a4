// Stand-in for the Swrve analytics and marketing SDK (SwrveComponent, SwrveSDK, SwrveConfig,
// ISwrvePushNotificationListener, Swrve.ResourceManager). Nothing reaches any server: what the game sends
// (named events, IAPs, purchases, currency given, user updates) is recorded in SwrveSDK.Sent for a test to
// read. The user resources are what the server would have sent: those held in the JSON file that the setting
// GAME_SWRVE_RESOURCES names, read when the SDK starts (none by default: no resources); the
// resources-updated callback runs on the frame after Init, as the SDK runs it once its resources are loaded.
using System;
using System.Collections.Generic;
using System.IO;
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

    /// <summary>The setting (an environment variable) that names the user resources' JSON file.</summary>
    public const string RESOURCES_FILE_SETTING = "GAME_SWRVE_RESOURCES";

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
        ResourceManager.Load(Environment.GetEnvironmentVariable(RESOURCES_FILE_SETTING));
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

    /// <summary>The user's resources (A/B test items, remote values) as the server last sent them.</summary>
    public class SwrveResourceManager
    {
        public Dictionary<string, SwrveResource> UserResources { get; private set; }

        public SwrveResourceManager()
        {
            UserResources = new Dictionary<string, SwrveResource>();
        }

        /// <summary>The resources in a JSON file (none without one), in the server's form: an array of
        /// resources, each an object of its attributes as strings, its "uid" naming it.</summary>
        internal void Load(string path)
        {
            UserResources = new Dictionary<string, SwrveResource>();
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            var items = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(File.ReadAllText(path),
                new Newtonsoft.Json.JsonSerializerSettings { DateParseHandling = Newtonsoft.Json.DateParseHandling.None });
            foreach (var attributes in items)
            {
                var resource = new SwrveResource();
                foreach (var attribute in attributes)
                {
                    resource.Attributes[attribute.Key] = attribute.Value;
                }
                UserResources[attributes["uid"]] = resource;
            }
        }
    }
}
