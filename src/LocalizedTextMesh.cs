/*
 * Keeps the TextMesh on the same object showing the localized string for localizedKey, and
 * refreshes it whenever the language changes. ChangeText swaps the key at runtime.
 */
using UnityEngine;
using SmartLocalization;

public class LocalizedTextMesh : MonoBehaviour 
{
	public string localizedKey = "INSERT_KEY_HERE";

	TextMesh textObject = null;

	void Start () 
	{
		// Get the TextMesh reference
		textObject = GetComponent<TextMesh>();

		// Get Language Manager
		LanguageManager languageManager = LanguageManager.Instance;

		// Subscribe OnChangeLanguage Method to LanguageManager's OnChangeLanguage event
		languageManager.OnChangeLanguage += OnChangeLanguage;

		// Apply initial Language
		OnChangeLanguage(languageManager);
	}

	void OnDestroy()
	{
		// If the instance exists
		if(LanguageManager.HasInstance)
		{
			// Unsubscribe OnChangeLanguage Method to LanguageManager's OnChangeLanguage event
			LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
		}
	}

	/// <summary>
	/// Event called when the language is changed.
	/// </summary>
	void OnChangeLanguage(LanguageManager languageManager)
	{
		// Update text when language is changed
		textObject.text = LanguageManager.Instance.GetTextValue(localizedKey);
	}

	/// <summary>
	/// Falls back to showing the raw key when no translation exists. It fetches the TextMesh
	/// itself, so it works even when called before Start has run.
	/// </summary>
	public void ChangeText(string key) 
	{
		localizedKey = key;
		var textValue = LanguageManager.Instance.HasKey(key) ? LanguageManager.Instance.GetTextValue (key) : key;

		if (!textObject) {
			textObject = GetComponent<TextMesh> ();
		}

		if (textObject) {
			textObject.text = textValue;
		}
	}
}
