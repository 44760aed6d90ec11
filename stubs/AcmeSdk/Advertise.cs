// Stand-in for the maker's ad SDK, Acme.Advertise (ad controllers and their contracts): a plain
// stand-in, ads are not rebuilt; the controllers hand each request to the provider of its kind.
using System.Collections.Generic;
using UnityEngine;

namespace Acme.Advertise
{
    public enum AdvertiseKind
    {
        Interstitial,
        Video
    }

    public interface INoAdsStatus
    {
        bool HasNoAds { get; }
    }

    public interface IAdvertiseProvider
    {
        AdvertiseKind Kind { get; }

        void Show();

        void Preload();
    }

    public interface IBannerProvider
    {
    }

    public class AdvertiseController
    {
        private readonly List<IAdvertiseProvider> providers;
        private readonly INoAdsStatus noAdsStatus;

        public AdvertiseController(List<IAdvertiseProvider> providers, INoAdsStatus noAdsStatus)
        {
            this.providers = providers;
            this.noAdsStatus = noAdsStatus;
        }

        /// <summary>Shows an ad of that kind, unless no ads were bought.</summary>
        public void Show(AdvertiseKind kind)
        {
            if (noAdsStatus.HasNoAds)
            {
                Debug.Log("Ad: " + kind + " skipped (no ads)");
                return;
            }
            Find(kind)?.Show();
        }

        public void Preload(AdvertiseKind kind)
        {
            Find(kind)?.Preload();
        }

        private IAdvertiseProvider Find(AdvertiseKind kind)
        {
            IAdvertiseProvider provider = providers.Find(p => p.Kind == kind);
            if (provider == null)
            {
                Debug.LogError("Ad: no provider for " + kind);
            }
            return provider;
        }
    }

    /// <summary>Only made: nothing is called on it.</summary>
    public class BannerController
    {
        private readonly IBannerProvider provider;
        private readonly INoAdsStatus noAdsStatus;

        public BannerController(IBannerProvider provider, INoAdsStatus noAdsStatus)
        {
            this.provider = provider;
            this.noAdsStatus = noAdsStatus;
        }
    }
}

namespace Acme.Advertise.Signals
{
    public class OnComplete
    {
    }

    public class OnNoAdsObtained
    {
    }
}
