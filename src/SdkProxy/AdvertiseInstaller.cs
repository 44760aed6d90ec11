/*
 * Registers advertising services in a Zenject container: two signals, a mock no-ads status, a
 * crash handler, the ad SDK component and its providers, and single banner and advertise
 * controllers bound to their own type and to their interfaces.
 */
using Acme.Advertise;
using Acme.Advertise.Signals;
using UnityEngine;
using Zenject;

namespace SdkProxy
{
    public class AdvertiseInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            InstallSignals();
            // The no-ads status always comes from the mock implementation.
            Container.Bind<INoAdsStatus>().To<MockNoAdsStatus>().AsSingle();
            InstallProviders();
            Container.BindInterfacesAndSelfTo<BannerController>().AsSingle();
            Container.BindInterfacesAndSelfTo<AdvertiseController>().AsSingle();
        }

        private void InstallProviders()
        {
            // NonLazy creates the crash handler while the bindings are installed, even if nothing
            // asks for it.
            Container.Bind<Acme.Utils.CrashHandler>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
            // The SDK component is created on a new GameObject under this installer's parent.
            Container.Bind<Acme.Ad.AdSdk>().FromNewComponentOnNewGameObject().UnderTransform(transform.parent).AsSingle();
            Container.Bind<IAdvertiseProvider>().To<Acme.Ad.AdInterstitialProvider>().AsSingle();
            // Two bindings for IAdvertiseProvider, so a consumer that asks for a list receives
            // both the interstitial and the video provider.
            Container.Bind<IAdvertiseProvider>().To<Acme.Ad.AdVideoProvider>().AsSingle();
            Container.Bind<IBannerProvider>().To<Acme.Ad.AdBannerProvider>().AsSingle();
        }

        private void InstallSignals()
        {
            Container.DeclareSignal<OnComplete>();
            Container.DeclareSignal<OnNoAdsObtained>();
        }
    }
}
