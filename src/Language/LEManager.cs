using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Language
{
    /// <summary>
    /// Localisation: looks keys up in the current language's texts, falls back to English, and
    /// tells listeners when the language changes.
    /// </summary>
    public class LEManager : MonoBehaviour
    {
        public const string DefaultLanguage = "en";
        public const string LanguagePrefsKey = "Language";

        private static LocSet s_current;
        private static LocSet s_english;

        public static event Action OnLanguageChanged;

        public static LEManager Instance { get; private set; }

        /// <summary>
        /// When on, a key missing from the current language is looked up in English before the key
        /// itself is returned.
        /// </summary>
        public static bool ReplaceMissingTranslationToEng = true;

        public static string LOC_PATH => Path.Combine(Application.streamingAssetsPath, "Localization");

        public LocSet _currentLaungage => Current;

        public string CurrentLocSet => Current.Id;

        public bool CurrentLaungageLoad => Current.Load;

        private static LocSet Current => s_current ?? (s_current = LoadSet(SavedOrDefaultLanguage()));

        private void Awake()
        {
            Instance = this;
            _ = Current;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Switches to the language, reading its files again; save keeps it for the next start,
        /// updateEvents tells listeners.
        /// </summary>
        public void ForceCurrentLocSet(string language, bool save = false, bool updateEvents = true)
        {
            SetLanguage(language, save, updateEvents);
        }

        public static void SetLanguage(string language, bool save = false, bool updateEvents = true)
        {
            s_current = LoadSet(string.IsNullOrEmpty(language) ? DefaultLanguage : language);
            s_english = s_current.Id == DefaultLanguage ? s_current : null;

            if (save)
            {
                PlayerPrefs.SetString(LanguagePrefsKey, s_current.Id);
                PlayerPrefs.Save();
            }

            if (updateEvents)
            {
                OnLanguageChanged?.Invoke();
            }
        }

        /// <summary>
        /// The text of the key in the current language; the key itself when there is none.
        /// </summary>
        public static string Get(string key, bool logMissing = true)
        {
            if (string.IsNullOrEmpty(key))
            {
                return key;
            }

            if (Current.TryGet(key, out string text))
            {
                return text;
            }

            if (ReplaceMissingTranslationToEng && Current.Id != DefaultLanguage && English.TryGet(key, out text))
            {
                return text;
            }

            if (logMissing)
            {
                Debug.LogWarning("Missing translation: " + key);
            }

            return key;
        }

        public static string[] GetAllKeys()
        {
            return Current.Keys.ToArray();
        }

        /// <summary>
        /// The two-letter code of the system's language.
        /// </summary>
        public static string GetSysLang()
        {
            string code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            return string.IsNullOrEmpty(code) || code == "iv" ? DefaultLanguage : code;
        }

        /// <summary>
        /// The ids of the languages that have a file in the localisation folder; a file
        /// "prefix-id.csv" whose id has a file of its own is merged into that language instead.
        /// </summary>
        public static List<string> GetAllLanguageFileNames()
        {
            var names = new List<string>();
            if (!Directory.Exists(LOC_PATH))
            {
                return names;
            }

            foreach (string file in Directory.GetFiles(LOC_PATH, "*" + LocSet.Extension))
            {
                names.Add(Path.GetFileNameWithoutExtension(file));
            }

            var all = new List<string>(names);
            names.RemoveAll(name => name.StartsWith("_") || all.Exists(id => id != name && name.EndsWith("-" + id)));
            names.Sort(StringComparer.Ordinal);
            return names;
        }

        private static LocSet English => s_english ?? (s_english = LoadSet(DefaultLanguage));

        private static string SavedOrDefaultLanguage()
        {
            string saved = PlayerPrefs.GetString(LanguagePrefsKey, string.Empty);
            return string.IsNullOrEmpty(saved) ? LanguageGetter.GetDefaultLanguage() : saved;
        }

        private static LocSet LoadSet(string language)
        {
            var set = new LocSet(language);
            set.LoadFrom(LOC_PATH);
            return set;
        }
    }
}
