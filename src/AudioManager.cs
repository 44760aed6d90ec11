/*
 * Toggles music and sound from two UI buttons. Each toggle writes its state back to the shared
 * GlobalSettings asset, mutes or restores the matching mixer parameter, and relabels the button
 * with localized ON or OFF text. Awake must run first: it fetches settings and the language
 * manager from ServiceProvider and subscribes to language changes, which OnDestroy undoes.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour 
{
	private GlobalSettings settings;
	private SmartLocalization.LanguageManager language;

	[SerializeField]
	private UILabel musicBtn;
	[SerializeField]
	private UILabel soundBtn;

	[Space(10)]
	[SerializeField]
	private AudioMixer audioMixer;

	private bool musicEnabled;
	private bool soundEnabled;

	private readonly string musicVol = "MusicVol";
	private readonly string soundVol = "SoundVol";
	private readonly string onKey = "Settings.ON";
	private readonly string offKey = "Settings.OFF";

	private void Awake()
	{
		settings = ServiceProvider.GetSettings ();
		language = ServiceProvider.GetLanguageManager ();

		language.OnChangeLanguage += OnChangeLanguage;

		musicEnabled = settings.musicEnabled;
		soundEnabled = settings.soundEnabled;

		UpdateLocalization ();
	}

	private void OnChangeLanguage(SmartLocalization.LanguageManager thisLanguageManager)
	{
		UpdateLocalization ();
	}

	public void CheckGameMusic()
	{
		musicEnabled = !musicEnabled;
		settings.musicEnabled = musicEnabled;
		// 0 dB leaves the exposed group at full level, and -80 dB is the mixer's floor, which is
		// effectively silent.
		audioMixer.SetFloat(musicVol, musicEnabled ? 0 : -80);
		musicBtn.text = musicEnabled ? language.GetTextValue(onKey) : language.GetTextValue(offKey);
	}

	public void CheckGameSound()
	{
		soundEnabled = !soundEnabled;
		settings.soundEnabled = soundEnabled;
		audioMixer.SetFloat(soundVol, soundEnabled ? 0 : -80);
		soundBtn.text = soundEnabled ? language.GetTextValue(onKey) : language.GetTextValue(offKey);
	}

	private void UpdateLocalization()
	{
		musicBtn.text = musicEnabled ? language.GetTextValue(onKey) : language.GetTextValue(offKey);
		soundBtn.text = soundEnabled ? language.GetTextValue(onKey) : language.GetTextValue(offKey);
	}

	private void OnDestroy()
	{
		// Unsubscribing matters because the language manager persists across scene loads and would
		// otherwise keep calling into this destroyed component.
		language.OnChangeLanguage -= OnChangeLanguage;
	}
}
