// Stand-in for SmartLocalization (text localisation): loads Key=Value files from
// Resources/Localization/<code>.txt beside the program and hands out their texts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        public string languageCode;

        public SmartCultureInfo(string languageCode)
        {
            this.languageCode = languageCode;
        }
    }

    public class LanguageManager : MonoBehaviour
    {
        public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

        private static LanguageManager instance;
        private static bool keepOnLoad;
        private Dictionary<string, string> texts = new Dictionary<string, string>();

        public event ChangeLanguageEventHandler OnChangeLanguage;

        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        /// <summary>Made on first use, and again if the old one was destroyed.</summary>
        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
                    if (keepOnLoad)
                    {
                        DontDestroyOnLoad(instance.gameObject);
                    }
                }
                return instance;
            }
        }

        public static void SetDontDestroyOnLoad()
        {
            keepOnLoad = true;
            if (instance != null)
            {
                DontDestroyOnLoad(instance.gameObject);
            }
        }

        /// <summary>Loads the language's file; an unknown code logs an error and changes nothing.</summary>
        public void ChangeLanguage(string languageCode)
        {
            // This reads a plain text file from disk beside the program, whereas SmartLocalization
            // loads its languages as XML resource files through Unity's Resources.
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", languageCode + ".txt");
            if (string.IsNullOrEmpty(languageCode) || !File.Exists(path))
            {
                Debug.LogError("LanguageManager: no language \"" + languageCode + "\" (" + path + ")");
                return;
            }
            var loaded = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                int split = line.IndexOf('=');
                // The format is this stub's own: blank lines, lines starting with # and lines
                // without = are skipped, the first = splits key from value, and a repeated key
                // keeps its last value.
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#") || split < 0)
                {
                    continue;
                }
                loaded[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
            }
            texts = loaded;
            CurrentlyLoadedCulture = new SmartCultureInfo(languageCode);
            OnChangeLanguage?.Invoke(this);
        }

        /// <summary>The text of the key in the loaded language, or null (with an error) if it has none.</summary>
        public string GetTextValue(string key)
        {
            if (key != null && texts.TryGetValue(key, out string value))
            {
                return value;
            }
            Debug.LogError("LanguageManager: no text for key \"" + key + "\" in language \""
                + (CurrentlyLoadedCulture == null ? "(none)" : CurrentlyLoadedCulture.languageCode) + "\"");
            return null;
        }
    }
}
