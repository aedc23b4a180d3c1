// Stand-in for the Firebase SDK (Firebase.RemoteConfig): there is no server, so a fetch completes with nothing new and the defaults apply.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus
    {
        Success,
        Failure,
        Pending
    }

    public enum FetchFailureReason
    {
        Throttled,
        Error
    }

    public struct ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; }
        public FetchFailureReason LastFetchFailureReason { get; internal set; }
        public DateTime FetchTime { get; internal set; }
        public DateTime ThrottledEndTime { get; internal set; }
    }

    public struct ConfigValue
    {
        readonly string value;

        internal ConfigValue(string value)
        {
            this.value = value;
        }

        public long LongValue
        {
            get { long l; return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out l) ? l : 0; }
        }

        public double DoubleValue
        {
            get { double d; return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0; }
        }
    }

    public static class FirebaseRemoteConfig
    {
        static readonly Dictionary<string, string> defaults = new Dictionary<string, string>();
        static readonly Dictionary<string, string> active = new Dictionary<string, string>();
        static Dictionary<string, string> fetched;
        static ConfigInfo info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Pending };

        public static ConfigInfo Info
        {
            get { return info; }
        }

        public static void SetDefaults(IDictionary<string, object> values)
        {
            defaults.Clear();
            foreach (var pair in values)
            {
                defaults[pair.Key] = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Completes at once with an empty result and a Success status, without any network
        /// request, whereas Firebase downloads the server's values and can report Failure or
        /// Throttled.
        /// </summary>
        public static Task FetchAsync()
        {
            fetched = new Dictionary<string, string>();
            info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Success, FetchTime = DateTime.UtcNow };
            return Task.CompletedTask;
        }

        public static bool ActivateFetched()
        {
            if (fetched == null) return false;
            foreach (var pair in fetched) active[pair.Key] = pair.Value;
            fetched = null;
            return true;
        }

        public static ConfigValue GetValue(string key)
        {
            string value;
            if (!active.TryGetValue(key, out value)) defaults.TryGetValue(key, out value);
            return new ConfigValue(value);
        }
    }
}
