// Stand-in for the maker's ad SDK, Acme.Ad (the SDK object and its ad providers): a plain
// stand-in, ads are not rebuilt; each call is printed.
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Advertise;
using UnityEngine;

namespace Acme.Ad
{
    public class AdSdk : MonoBehaviour
    {
        /// <summary>Prints an analytics event and its values.</summary>
        public void Event(string eventName, Dictionary<string, string> values)
        {
            string text = values == null ? string.Empty : string.Join(", ", values.Select(p => p.Key + "=" + p.Value));
            Debug.Log("Ad: event " + eventName + " {" + text + "}");
        }
    }

    public class AdVideoProvider : IAdvertiseProvider
    {
        [Serializable]
        public class Settings
        {
            public string placement = "rewarded_video";
        }

        private readonly Settings settings;

        public AdVideoProvider(Settings settings)
        {
            this.settings = settings ?? new Settings();
        }

        public AdvertiseKind Kind { get { return AdvertiseKind.Video; } }

        public void Show()
        {
            Debug.Log("Ad: video shown (" + settings.placement + ")");
        }

        public void Preload()
        {
            Debug.Log("Ad: video preloaded (" + settings.placement + ")");
        }
    }

    public class AdInterstitialProvider : IAdvertiseProvider
    {
        [Serializable]
        public class Settings
        {
            public string placement = "interstitial";
        }

        private readonly Settings settings;

        public AdInterstitialProvider(Settings settings)
        {
            this.settings = settings ?? new Settings();
        }

        public AdvertiseKind Kind { get { return AdvertiseKind.Interstitial; } }

        public void Show()
        {
            Debug.Log("Ad: interstitial shown (" + settings.placement + ")");
        }

        public void Preload()
        {
            Debug.Log("Ad: interstitial preloaded (" + settings.placement + ")");
        }
    }

    public class AdBannerProvider : IBannerProvider
    {
    }
}
