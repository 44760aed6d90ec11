/*
 * Boots the app in its first scene. Awake registers settings, local storage, the hash comparer,
 * the persistent language manager and analytics with ServiceProvider, records the startup weapon
 * fingerprints, picks the UI language and schedules weekly notifications. Start then loads scene
 * 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Initializer : MonoBehaviour 
{
	[SerializeField]
	private GlobalSettings globalSettings;

	private void Awake()
	{	
		Debug.LogWarning("Initialize Providing");
		ServiceProvider.Provide (globalSettings);
		ServiceProvider.Provide (new LocalDataController ());
		var hashComparer = new HashComparer ();
		ServiceProvider.Provide (hashComparer);


		SmartLocalization.LanguageManager.SetDontDestroyOnLoad ();
		ServiceProvider.Provide (SmartLocalization.LanguageManager.Instance);
		hashComparer.InitializeAll (ServiceProvider.GetSettings ().weaponSystem.weapons);

		var languageManager = SmartLocalization.LanguageManager.Instance;

		string language;

		// A saved language wins. On first run, or before any choice is saved, the device language
		// picks one of four codes, and unlisted languages fall back to en.
		if (ServiceProvider.GetStorage ().GetLastLanguage () == string.Empty) 
		{
			switch (Application.systemLanguage) 
			{
			case SystemLanguage.Russian:
				language = "ru";
				break;
			case SystemLanguage.English:
				language = "en";
				break;
			case SystemLanguage.German:
				language = "de";
				break;
			case SystemLanguage.Portuguese:
				language = "pt";
				break;
			default:
				language = "en";
				break;
			}
		} else 
			language = ServiceProvider.GetStorage ().GetLastLanguage ();
		
		languageManager.ChangeLanguage (language);

		ServiceProvider.Provide ( new Analytics (ServiceProvider.GetAdSdk ()));

		PushManager.Initialize (languageManager);
	}


	private void Start()
	{
		SceneManager.LoadScene (1);
	}
}
