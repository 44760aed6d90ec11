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

    /// <summary>Prints what it would show or preload.</summary>
    public abstract class AdProvider : IAdvertiseProvider
    {
        private readonly string placement;

        protected AdProvider(AdvertiseKind kind, string placement)
        {
            Kind = kind;
            this.placement = placement;
        }

        public AdvertiseKind Kind { get; private set; }

        public void Show()
        {
            Debug.Log("Ad: " + Kind.ToString().ToLowerInvariant() + " shown (" + placement + ")");
        }

        public void Preload()
        {
            Debug.Log("Ad: " + Kind.ToString().ToLowerInvariant() + " preloaded (" + placement + ")");
        }
    }

    public class AdVideoProvider : AdProvider
    {
        [Serializable]
        public class Settings
        {
            public string placement = "rewarded_video";
        }

        public AdVideoProvider(Settings settings) : base(AdvertiseKind.Video, settings.placement)
        {
        }
    }

    public class AdInterstitialProvider : AdProvider
    {
        [Serializable]
        public class Settings
        {
            public string placement = "interstitial";
        }

        public AdInterstitialProvider(Settings settings) : base(AdvertiseKind.Interstitial, settings.placement)
        {
        }
    }

    public class AdBannerProvider : IBannerProvider
    {
    }
}
