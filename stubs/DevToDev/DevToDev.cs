// Stand-in for the DevToDev analytics SDK (namespace DevToDev): events are printed one a line with their parameters.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace DevToDev
{
    public class CustomEventParams
    {
        internal readonly List<string> parameters = new List<string>();

        public void AddParam(string name, int value)
        {
            parameters.Add(name + "=" + value);
        }
    }

    public class LocationEventParams
    {
        internal readonly List<string> parameters = new List<string>();

        public void SetSuccessfulCompletion(bool successful)
        {
            parameters.Add("success=" + successful);
        }

        public void SetDuration(long seconds)
        {
            parameters.Add("duration=" + seconds);
        }

        public void SetSpent(Dictionary<string, int> resources)
        {
            parameters.Add("spent=" + Join(resources));
        }

        public void SetEarned(Dictionary<string, int> resources)
        {
            parameters.Add("earned=" + Join(resources));
        }

        static string Join(Dictionary<string, int> resources)
        {
            return string.Join(",", resources.Select(r => r.Key + ":" + r.Value));
        }
    }

    public class User
    {
        public void SetUserData(string key, object value)
        {
            Analytics.Print("user_data " + key + "=" + value);
        }
    }

    /// <summary>
    /// Only prints; nothing is sent to DevToDev's servers, as the SDK does with each event.
    /// </summary>
    public static class Analytics
    {
        static readonly User activeUser = new User();

        public static User ActiveUser
        {
            get { return activeUser; }
        }

        public static void CustomEvent(string eventName, CustomEventParams eventParams)
        {
            Print(eventName + Params(eventParams.parameters));
        }

        public static void StartProgressionEvent(string locationName, LocationEventParams eventParams)
        {
            Print("progression_start \"" + locationName + "\"" + Params(eventParams.parameters));
        }

        public static void EndProgressionEvent(string locationName, LocationEventParams eventParams)
        {
            Print("progression_end \"" + locationName + "\"" + Params(eventParams.parameters));
        }

        public static void RealPayment(string paymentId, float inAppPrice, string inAppName, string inAppCurrencyISOCode)
        {
            Print("real_payment id=" + paymentId + " price=" + inAppPrice.ToString(CultureInfo.InvariantCulture) + " name=" + inAppName + " currency=" + inAppCurrencyISOCode);
        }

        static string Params(List<string> parameters)
        {
            return parameters.Count == 0 ? "" : " " + string.Join(" ", parameters);
        }

        internal static void Print(string line)
        {
            Debug.Log("[DevToDev] " + line);
        }
    }
}
