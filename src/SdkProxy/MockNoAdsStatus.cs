/*
 * An in-memory INoAdsStatus whose flag lives only on this object and is not persisted.
 */
using Acme.Advertise;
using UnityEngine;
using Zenject;

namespace SdkProxy
{
    public class MockNoAdsStatus : INoAdsStatus
    {
        [Inject]
        public MockNoAdsStatus()
        {
            // A warning is logged every time an instance is constructed.
            Debug.LogWarning("Используется тестовый MockNoAdsStatus!\nНужно реализовать собственный класс реализующий интерфейс INoAdsStatus.");
        }

        /// <summary>
        /// Starts false until On or Toggle is called.
        /// </summary>
        public bool HasNoAds { get; private set; }

        public void On() => HasNoAds = true;
        public void Off() => HasNoAds = false;
        public void Toggle() => HasNoAds = !HasNoAds;
    }
}
