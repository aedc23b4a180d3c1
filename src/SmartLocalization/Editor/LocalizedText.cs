using UnityEngine;
using UnityEngine.UI;

namespace SmartLocalization.Editor
{
    /// <summary>
    /// Localized text - localizes uses Unity UI UI.Text Component
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class LocalizedText : MonoBehaviour
    {
        /// <summary>
        /// The localized key of the text object
        /// </summary>
        public string localizedKey = "INSERT_KEY_HERE";

        /// <summary>
        /// UI.Text Component
        /// </summary>
        private Text textObject;

        // Use this for initialization
        void Start()
        {
            // Get UI.Text component
            textObject = GetComponent<Text>();

            // Get LanguageManager instance
            LanguageManager languageManager = LanguageManager.Instance;

            // Register OnChangeLanguage event
            languageManager.OnChangeLanguage += new ChangeLanguageEventHandler(OnChangeLanguage);

            // Run the event once
            OnChangeLanguage(languageManager);
        }

        /// <summary>
        /// Destroyed event of the object
        /// </summary>
        void OnDestroy()
        {
            // Unregister OnChangeLanguage event
            if (LanguageManager.HasInstance)
                LanguageManager.Instance.OnChangeLanguage -= new ChangeLanguageEventHandler(OnChangeLanguage);
        }

        /// <summary>
        /// Event that is run whenever the LanguageManager changes language
        /// </summary>
        /// <param name="languageManager">The LanguageManager object</param>
        private void OnChangeLanguage(LanguageManager languageManager)
        {
            // Get the localized text of this UI.Text instance
            textObject.text = LanguageManager.Instance.GetTextValue(localizedKey);
        }
    }
}
