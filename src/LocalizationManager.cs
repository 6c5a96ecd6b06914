/*
 * Loads tab-separated key/value text resources into dictionaries and serves translated strings,
 * formatted only when arguments are given. Initialize runs once, on first lookup or in Awake. It
 * picks the system language, maps simplified Chinese to Chinese, uses English when that language
 * has no file, and always loads English as a second table. Lookups try the current table first. A
 * debug build answers a missing key with a placeholder, while a release build tries English and
 * then returns the key itself. The Chinese, Japanese and Korean fonts are loaded only in Awake, so
 * GetFont returns null for those languages until Awake has run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LocalizationManager : Singleton<LocalizationManager> {

	public const string FORCED_LOCALIZATION_KEY = "";

	/// <summary>
	/// Table for the chosen language; null until Initialize runs.
	/// </summary>
	private Dictionary<string, string> currentDictionary;

	/// <summary>
	/// English table, consulted only by release builds when the current table lacks a key.
	/// </summary>
	private Dictionary<string, string> defaultDictionary;

	/// <summary>
	/// Lets Awake, GetUnformattedString and GetFont each call Initialize lazily without loading the
	/// files twice.
	/// </summary>
	private bool hasInitialized;

	/// <summary>
	/// Placeholder that debug builds return for any key the current table lacks or maps to an empty
	/// value.
	/// </summary>
	private const string MISSING_STRING = "MissingText";



	private const SystemLanguage DEFAULT_LANGUAGE = SystemLanguage.English;
	/// <summary>
	/// These fonts are not set in the inspector; Awake assigns them from Resources.
	/// </summary>
	[System.NonSerialized]
	public Font chineseTraditionalFont;
	[System.NonSerialized]
	public Font japaneseFont;
	[System.NonSerialized]
	public Font koreanFont;

	private SystemLanguage currentLanguage;

	void Awake() {
		if (!hasInitialized) {
			Initialize ();
		}

		chineseTraditionalFont = Resources.Load<Font> ("chineseTraditionalFont");
		japaneseFont = Resources.Load<Font> ("japaneseFont");
		koreanFont = Resources.Load<Font> ("koreanFont");
	}

	private void Initialize() {
		hasInitialized = true;

		currentLanguage = Application.systemLanguage;
		// Simplified Chinese is treated as Chinese, so its file is localization_chinese and
		// GetFont gives it the traditional Chinese font.
		if (currentLanguage == SystemLanguage.ChineseSimplified) {
			currentLanguage = SystemLanguage.Chinese;
		}

		// The resource path is built from the lowercased enum name, e.g. Japanese gives
		// "Localization/localization_japanese".
		TextAsset asset = Resources.Load("Localization/localization_" + currentLanguage.ToString().ToLower()) as TextAsset;

		if (asset != null) {
			currentDictionary = new Dictionary <string, string> ();
			FillDictionary (asset, currentDictionary);

		}
		else {
			Log.Warning ("Missing Localization file for '{0}'", currentLanguage.ToString());

			currentLanguage = DEFAULT_LANGUAGE;
			asset = Resources.Load("Localization/localization_" + currentLanguage.ToString().ToLower()) as TextAsset;

			currentDictionary = new Dictionary <string, string> ();
			FillDictionary (asset, currentDictionary);
		}

		//always keep the default dictionary in case a key is missing from the used dictionary
		asset = Resources.Load("Localization/localization_" + DEFAULT_LANGUAGE.ToString().ToLower()) as TextAsset;
		defaultDictionary = new Dictionary <string, string> ();
		FillDictionary (asset, defaultDictionary);
	}

	/// <summary>
	/// A key whose value in the current table is empty counts as missing, so it falls through to
	/// the debug or release fallback.
	/// </summary>
	private string GetUnformattedString(string key) {
		if (!hasInitialized) {
			Initialize ();
		}

		if (currentDictionary != null && currentDictionary.ContainsKey (key) && !string.IsNullOrEmpty(currentDictionary [key])) {
			return currentDictionary [key];
		}

		// Debug builds never consult the English table, so untranslated keys show the placeholder
		// instead of English text.
		if (Debug.isDebugBuild) {
			Log.Warning("Localization: missing key '{0}'", key);
			return MISSING_STRING;
		} else {
			if (defaultDictionary != null && defaultDictionary.ContainsKey (key)) {
				return defaultDictionary [key];
			}
		}

		// Reached only in release builds when neither table has the key, so the raw key is
		// displayed.
		Log.Warning("Localization: missing key '{0}'", key);
		return key;
	}

	/// <summary>
	/// Without arguments the text skips string.Format, so braces in it come back unchanged; with
	/// arguments, e.g. "Score {0}" and 5 gives "Score 5".
	/// </summary>
	public string GetString(string key, params object[] args) {
		if (args == null || args.Length == 0) {
			return GetUnformattedString (key);
		} else {
			return string.Format (GetUnformattedString(key), args);
		}
	}

	/// <summary>
	/// Each line is expected as key, one tab, then value; the value runs to the end of the trimmed
	/// line and may contain further tabs.
	/// </summary>
	private void FillDictionary(TextAsset sourceAsset, Dictionary <string, string> dictionary) {
		string[] lines = sourceAsset.text.Split('\n');

		foreach (string line in lines) {
			// The tab is found on the line without its leading white space, as the key is cut from
			// the trimmed line.
			int split = line.TrimStart().IndexOf('\t');
			// A tab at index 0 (empty key) or no tab at all, which includes blank lines such as
			// the one after a final newline, is logged and skipped.
			if (split > 0) {
				string sourceLine = line;
				// Trim also removes a trailing carriage return, so files with CRLF endings give
				// clean values.
				sourceLine = sourceLine.Trim();

				// Example: "  hello\tHi there\r" trims to "hello\tHi there", split is 5, the key
				// is "hello" and the value is "Hi there".
				string key = sourceLine.Substring(0, split);
				// A line like "key\t" trims to "key", so the key takes the whole line; lines with
				// an empty value are skipped this way.
				if (key.Length == sourceLine.Length) {
					continue;
				}

				// Dictionary.Add throws on a key that is already present, so a duplicate key
				// aborts the rest of the load.
				dictionary.Add (key, sourceLine.Substring(split + 1, sourceLine.Length - split - 1));
			} else {
				Log.Warning("Localization.FillDictionary: could not parse line '{0}'", line);
			}
		}
	}

	/// <summary>
	/// Both Chinese variants share the traditional Chinese font; every other language gets null,
	/// which tells callers to keep their existing font.
	/// </summary>
	public Font GetFont() {
		if (!hasInitialized) {
			Initialize ();
		}

		if (currentLanguage == SystemLanguage.ChineseTraditional) {
			return chineseTraditionalFont;
		}
		if (currentLanguage == SystemLanguage.Chinese) {
			return chineseTraditionalFont;
		}
		if (currentLanguage == SystemLanguage.Japanese) {
			return japaneseFont;
		}
		if (currentLanguage == SystemLanguage.Korean) {
			return koreanFont;
		}
		return null;
	}

	/// <summary>
	/// Leaves the label's font untouched when the label is null or the current language has no
	/// special font.
	/// </summary>
	public void SetFont(Text text) {
		if (text == null) {
			return;
		}

		Font font = GetFont ();

		if (font == null) {
			return;
		}

		text.font = font;
	}
}
