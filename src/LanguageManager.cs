using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds the current language and the strings of the loaded tables. A table is the JSON object
/// Resources/Language/&lt;language&gt;/&lt;file&gt;, one key per string.
/// </summary>
public class LanguageManager {
	public Dictionary<string, string> TextStrings = new Dictionary<string, string>();
	private LanguageType language;

	public LanguageType GetLanguage() {
		return language;
	}

	public void SetNewLanguage(LanguageType newLanguage) {
		language = newLanguage;
	}

	public void ClearAllStrings() {
		TextStrings.Clear();
	}

	/// <summary>
	/// Adds every string of the table to TextStrings; a key already loaded takes the new text.
	/// </summary>
	public void ReadJsonFileWithStrings(string file, LanguageType lang) {
		TextAsset table = Resources.Load("Language/" + lang + "/" + file) as TextAsset;
		foreach(DictionaryEntry entry in table.text.hashtableFromJson()) {
			TextStrings[(string)entry.Key] = (string)entry.Value;
		}
	}
}
