/*
 * Shows one language button at a time and steps through them in a ring. Start shows the button
 * whose GameObject name equals the loaded culture's language code and remembers its index. The
 * previous and next handlers wrap around the array, load the language named by the newly shown
 * button and save it. The button names therefore have to be language codes that LanguageManager
 * accepts.
 */
using UnityEngine;
using SmartLocalization;

public class LocalizationManager : MonoBehaviour
{
    [SerializeField]
    private GameObject[] languagesButton = null;

    private LanguageManager language;
    private LocalDataController storage;

    private int selector;

    void Start()
    {
        language = ServiceProvider.GetLanguageManager();
        storage = ServiceProvider.GetStorage();

        string loadedLanguage = language.CurrentlyLoadedCulture.languageCode;
        Debug.LogWarning(loadedLanguage + "current loaded language");

        // If no name matches, every button stays hidden and selector stays at 0.
        for(int i = 0; i < languagesButton.Length; i++)
        {
            if(languagesButton[i].name == loadedLanguage)
            {
                languagesButton[i].SetActive(true);
                selector = i;
                continue;
            }

            languagesButton[i].SetActive(false);
        }
    }

    public void OnClickPrevLanguage()
    {
        languagesButton[selector].SetActive(false);
        selector--;

        // With three buttons, going back from index 0 wraps to index 2.
        if (selector < 0)
            selector = languagesButton.Length - 1;

        languagesButton[selector].SetActive(true);

        string lang = languagesButton[selector].name;

        language.ChangeLanguage(lang);

        SaveNewLanguage(lang);
    }

    public void OnClickNextLanguage()
    {
        languagesButton[selector].SetActive(false);
        selector++;

        // Going forward past the last button wraps to index 0.
        if (selector >= languagesButton.Length)
            selector = 0;

        languagesButton[selector].SetActive(true);

        string lang = languagesButton[selector].name;

        language.ChangeLanguage(lang);

        SaveNewLanguage(lang);
    }

    private void SaveNewLanguage(string lang)
    {
        storage.SetNewLanguage(lang);
    }
}
