// Stand-in for the Firebase SDK (Firebase.Analytics): events are printed one a line with their parameter.
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public const string UserPropertySignUpMethod = "sign_up_method";

        /// <summary>
        /// The switch lives only in memory and resets to on at each run, whereas Firebase keeps it
        /// across app sessions.
        /// </summary>
        static volatile bool collectionEnabled = true;

        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            collectionEnabled = enabled;
        }

        public static void SetUserProperty(string name, string property)
        {
            Print("user_property " + name + "=" + property);
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            Print(name + " " + parameterName + "=" + parameterValue);
        }

        public static void LogEvent(string name, string parameterName, long parameterValue)
        {
            Print(name + " " + parameterName + "=" + parameterValue);
        }

        static void Print(string line)
        {
            if (collectionEnabled)
            {
                Debug.Log("[Firebase Analytics] " + line);
            }
        }
    }
}
