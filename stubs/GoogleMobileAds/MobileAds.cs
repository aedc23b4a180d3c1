// Stand-in for the Google Mobile Ads plugin (GoogleMobileAds.Api): a request loads a frame later; a shown ad prints a line and closes at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        // Just over nothing, so a request made during a frame loads in the next one.
        internal const float LoadTime = 1e-3f;

        public static void Initialize(string appId)
        {
            Debug.Log("[Ads] initialized " + appId);
        }
    }

    public enum AdPosition
    {
        Top
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class AdRequest
    {
        readonly List<string> keywords;
        readonly Dictionary<string, string> extras;

        AdRequest(List<string> keywords, Dictionary<string, string> extras)
        {
            this.keywords = keywords;
            this.extras = extras;
        }

        public override string ToString()
        {
            var parts = new List<string> { "keywords=" + string.Join(",", keywords) };
            foreach (var extra in extras) parts.Add(extra.Key + "=" + extra.Value);
            return string.Join(" ", parts);
        }

        public class Builder
        {
            readonly List<string> keywords = new List<string>();
            readonly Dictionary<string, string> extras = new Dictionary<string, string>();

            public Builder AddKeyword(string keyword)
            {
                keywords.Add(keyword);
                return this;
            }

            public Builder AddExtra(string key, string value)
            {
                extras[key] = value;
                return this;
            }

            /// <summary>
            /// Ignores the device id; the plugin registers it so that device is served test ads.
            /// </summary>
            public Builder AddTestDevice(string deviceId)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest(new List<string>(keywords), new Dictionary<string, string>(extras));
            }
        }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;
        bool destroyed;

        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("[Ads] interstitial " + adUnitId + " requested: " + request);
            Engine.After(MobileAds.LoadTime, null, () => loaded = !destroyed);
        }

        public void Destroy()
        {
            if (destroyed) return;
            destroyed = true;
            loaded = false;
            Debug.Log("[Ads] interstitial " + adUnitId + " destroyed");
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        /// <summary>
        /// OnAdClosed is raised inside Show, before it returns, whereas the plugin raises it only
        /// when the user dismisses the full-screen ad.
        /// </summary>
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("[Ads] interstitial " + adUnitId + " shown");
            Debug.Log("[Ads] interstitial " + adUnitId + " closed");
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }
    }

    public class BannerView
    {
        readonly string adUnitId;
        readonly AdPosition position;
        bool loaded;
        bool hidden;
        bool destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        /// <summary>
        /// The size is ignored; the plugin sizes the banner from it.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            this.position = position;
        }

        bool Visible
        {
            get { return loaded && !hidden && !destroyed; }
        }

        /// <summary>
        /// Every request loads: OnAdFailedToLoad is never raised here, while the plugin raises it
        /// when no ad can be served. Nothing here raises OnAdOpening, OnAdClosed or
        /// OnAdLeavingApplication, which the plugin raises as the user interacts with the ad.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            Debug.Log("[Ads] banner " + adUnitId + " requested: " + request);
            Engine.After(MobileAds.LoadTime, null, () =>
            {
                if (destroyed) return;
                Change(() => loaded = true);
                if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public void Show()
        {
            Change(() => hidden = false);
        }

        public void Hide()
        {
            Change(() => hidden = true);
        }

        public void Destroy()
        {
            if (destroyed) return;
            Change(() => destroyed = true);
            Debug.Log("[Ads] banner " + adUnitId + " destroyed");
        }

        // A banner is on screen once loaded, until hidden; a line is printed whenever that changes.
        void Change(Action change)
        {
            bool wasVisible = Visible;
            change();
            if (Visible != wasVisible) Debug.Log("[Ads] banner " + adUnitId + (Visible ? " shown at " + position : " hidden"));
        }
    }
}
