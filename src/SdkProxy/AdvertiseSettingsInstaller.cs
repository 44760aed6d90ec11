/*
 * A Unity asset, created from the Advertise/Settings menu, holds serialized video and interstitial
 * ad settings and binds them into a Zenject container when installers run.
 */
using Acme.Advertise;
using Zenject;
using UnityEngine;
using Acme.Ad;

namespace SdkProxy
{
    [CreateAssetMenu(fileName = "AdvertiseSettings", menuName = "Advertise/Settings")]
    public class AdvertiseSettingsInstaller : ScriptableObjectInstaller<AdvertiseSettingsInstaller>
    {
        [SerializeField]
        AdVideoProvider.Settings _videoSettings;

        [SerializeField]
        AdInterstitialProvider.Settings _interstitialSettings;


        public override void InstallBindings()
        {
            // Each settings object is bound as its own instance, so injected consumers receive
            // these serialized values.
            Container.BindInstance(_videoSettings);
            Container.BindInstance(_interstitialSettings);
        }
    }
}
