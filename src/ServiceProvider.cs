/*
 * Static registry through which the rest of the code finds shared services. Initializer fills
 * settings, storage, hash comparer, language manager and analytics through the Provide overloads
 * in its Awake. Zenject injects the ad controller, banner controller and ad SDK into this
 * component. Each getter returns null until its registration has happened. The component survives
 * scene loads and requires an Initializer on the same object.
 */
using UnityEngine;
using Acme.Ad;
using Acme.Advertise;
using Zenject;

[RequireComponent(typeof(Initializer))]
public class ServiceProvider : MonoBehaviour
{
	[SerializeField]
	private static GlobalSettings globalSettings;
	private static LocalDataController localDataController;
	private static HashComparer hashComparer;
	private static SmartLocalization.LanguageManager languageManager;

	private static AdvertiseController adController;
	private static BannerController bannersController;
	private static AdSdk adSdk;
	private static Analytics analytics;

	private void Awake()
	{
		DontDestroyOnLoad (gameObject);
	}

	[Inject]
	private void InjectAdvertise(AdvertiseController ad, BannerController banners, AdSdk sdk)
	{
		Debug.LogWarning ("Injected");
		adController = ad;
		bannersController = banners;
		adSdk = sdk;
	}


	public static AdvertiseController GetAdController()
	{
		return adController;
	}

	public static BannerController GetBannerController()
	{
		return bannersController;
	}

	public static AdSdk GetAdSdk()
	{
		return adSdk;
	}

	public static LocalDataController GetStorage()
	{
		return localDataController;
	}

	public static SmartLocalization.LanguageManager GetLanguageManager()
	{
		return languageManager;
	}

	public static GlobalSettings GetSettings()
	{
		return globalSettings;
	}

	public static HashComparer GetHashComparer()
	{
		return hashComparer;
	}

	public static Analytics GetAnalytics()
	{
		return analytics;
	}

	/// <summary>
	/// Each Provide replaces any earlier instance without checking.
	/// </summary>
	public static void Provide(GlobalSettings _globalSettings)
	{
		globalSettings = _globalSettings;
	}

	public static void Provide(LocalDataController _localDataController)
	{
		localDataController = _localDataController;
	}

	public static void Provide(HashComparer _hashComparer)
	{
		hashComparer = _hashComparer;
	}

	public static void Provide(SmartLocalization.LanguageManager _manager)
	{
		languageManager = _manager;
	}

	public static void Provide(Analytics _analytics)
	{
		analytics = _analytics;
	}
}
