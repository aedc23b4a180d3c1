// Stand-in for the SmartLocalization plugin's LanguageManager: the texts of one language, read from Localization/<language>.json in the engine's Resources folder.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization
{
    public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

    public class LanguageManager
    {
        const string DefaultLanguage = "en";
        static LanguageManager instance;

        readonly string folder;
        readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        /// <summary>
        /// This stub never raises the event and has no way to change language; SmartLocalization
        /// raises it when the language is changed.
        /// </summary>
        public event ChangeLanguageEventHandler OnChangeLanguage;

        // The system language when a file holds it, else English.
        LanguageManager(string folder)
        {
            this.folder = folder;
            string path = Path.Combine(folder, "Localization", CultureInfo.CurrentUICulture.TwoLetterISOLanguageName + ".json");
            if (!File.Exists(path)) path = Path.Combine(folder, "Localization", DefaultLanguage + ".json");
            if (File.Exists(path))
            {
                texts = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
            }
            else
            {
                Debug.LogError("[Localization] no language file in " + Path.Combine(folder, "Localization"));
            }
        }

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null || instance.folder != Engine.ResourcesFolder) instance = new LanguageManager(Engine.ResourcesFolder);
                return instance;
            }
        }

        public static bool HasInstance
        {
            get { return instance != null; }
        }

        public bool HasKey(string key)
        {
            return key != null && texts.ContainsKey(key);
        }

        public string GetTextValue(string key)
        {
            string text;
            if (key != null && texts.TryGetValue(key, out text)) return text;
            Debug.LogWarning("[Localization] no text for key " + key);
            return null;
        }
    }
}
