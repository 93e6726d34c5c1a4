// Stand-in for the Cytera DI receipt-verification library (Cytera.DI.InAppPurchase). No verification server
// is reachable here: each request is recorded in Requests and answered, on the next frame, with an empty
// response sent to the game object named in Init (its Receive method), as the library reports a request that
// got no answer; VerificationResult reads a response's JSON (null when there is none).
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Services;
using UnityEngine;

namespace Cytera.DI
{
    public static class InAppPurchase
    {
        static string s_Receiver;

        /// <summary>The verification requests the game sent, in order.</summary>
        public static readonly List<Dictionary<string, object>> Requests = new List<Dictionary<string, object>>();

        public static void Init(string gameObjectName)
        {
            s_Receiver = gameObjectName;
        }

        public static void VerifyPurchase(Dictionary<string, object> parameters)
        {
            Requests.Add(new Dictionary<string, object>(parameters));
            string receiver = s_Receiver;
            ServiceCallbacks.NextFrame(() =>
            {
                var go = string.IsNullOrEmpty(receiver) ? null : GameObject.Find(receiver);
                if (go != null) go.SendMessage("Receive", string.Empty, SendMessageOptions.DontRequireReceiver);
            });
        }

        public static IDictionary<string, object> VerificationResult(string response)
        {
            if (string.IsNullOrEmpty(response)) return null;
            JObject json;
            try { json = JObject.Parse(response); }
            catch (Newtonsoft.Json.JsonException) { return null; }
            var result = new Dictionary<string, object>();
            foreach (var property in json.Properties())
            {
                result[property.Name] = property.Value is JValue value ? value.Value : property.Value.ToString();
            }
            return result;
        }
    }
}
