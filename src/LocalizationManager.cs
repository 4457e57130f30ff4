/*
 * Holds one flat key-to-text table for the current language and fills in {key} placeholders from
 * it. A persistent singleton is found or created on first access. Awake loads language 0, and
 * Start then switches to the saved language index. Each load merges its entries into langDict and
 * asks LocalizationUpdateText to refresh.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class LocalizationManager : MonoBehaviour
{
	private static LocalizationManager _instance;

	public System.Collections.Generic.Dictionary<string, string> langDict = new System.Collections.Generic.Dictionary<string, string>();

	public static bool isShuttingDown = false;

	private void OnApplicationQuit()
	{
		isShuttingDown = true;
	}
	public static LocalizationManager instance
	{
		get
		{
			if (_instance == null && !isShuttingDown)
			{
				_instance = FindObjectOfType<LocalizationManager>();

				if (!_instance)
				{
					GameObject root = new GameObject();
					root.name = "LocalizationManager";
					_instance = root.AddComponent<LocalizationManager>();
				}

				DontDestroyOnLoad(_instance.gameObject);
			}

			return _instance;
		}
	}

	private void Awake()
	{
		if (isShuttingDown)
		{
			return;
		}
		if (_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(this);
		}
		else if (this != _instance)
		{
			// A duplicate leaves the loaded language as it is.
			Destroy(gameObject);
			return;
		}

		// Set to -1 so that the same-index guard in ReadLanguage(int) cannot skip loading language
		// 0.
		lastReadLanguage = -1;
		ReadLanguage(0);
	}

	private void Start()
	{
		// A missing or out-of-range saved index leaves language 0 in place.
		int lastLanguage = SaveManager.GetInt("Language", -1);
		if (lastLanguage >= 0 && lastLanguage < ResourcesManager.@get.Languages.Length)
		{
			ReadLanguage(lastLanguage);
		}
	}

	public void ReadLanguage(int i)
	{
		if (i < ResourcesManager.@get.Languages.Length && i >= 0)
		{
			if (lastReadLanguage != i)
			{
				lastReadLanguage = i;
				ReadLanguage(ResourcesManager.@get.Languages[i]);
			}
		}
	}
	/**
     * Reads the language file
     */
	public void ReadLanguage(TextAsset lang)
	{
		JSONObject jobj = new JSONObject(lang.text);

		for (int i = 0; i < jobj.Count; i++)
		{
			string key = jobj.keys[i];
			string value = jobj[i].str;

			if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
			{
				continue;
			}

			// Entries are overwritten but never cleared, so a key missing from the new file keeps
			// its text from an earlier load, such as language 0.
			langDict[key] = value;
		}

		LocalizationUpdateText.TranslateAll();
	}

	public static string ReverseString(string s)
	{
		char[] charArray = s.ToCharArray();
		Array.Reverse(charArray);
		return new string(charArray);
	}
	public static bool isRightToLeft(string phrase)
	{
		return Regex.IsMatch(phrase, @"\p{IsArabic}|\p{IsHebrew}");
	}
	public static string ReversePhrase(string phrase)
	{
		// Split(null) splits on whitespace. Only words holding Arabic or Hebrew block characters
		// are reversed character by character; then the word order is reversed and rejoined with
		// single spaces, so "a b c" comes back as "c b a".
		string[] words = phrase.Split(null);
		for (int i = 0; i < words.Length; i++)
		{
			if (isRightToLeft(words[i]))
			{
				words[i] = ReverseString(words[i]);
			}
		}
		phrase = string.Empty;
		bool space = false;
		for (int i = words.Length - 1; i >= 0; i--)
		{
			if (space)
			{
				phrase += " ";
			}
			phrase += words[i];
			space = true;
		}
		return phrase;
	}

	public static string DoTranslate(string translatable)
	{
		string translated = translatable;

		if (string.IsNullOrEmpty(translatable))
		{
			return translatable;
		}

		bool needsTranslating = (translatable.Contains("{") || translatable.Contains("}"));

		if (!needsTranslating)
		{
			return translatable;
		}

		try
		{
			MatchCollection mc = Regex.Matches(translatable, @"\{(.*?)\}");

			if (mc.Count > 0)
			{
				for (int i = 0; i < mc.Count; i++)
				{
					// Example: in "Go {Start}!" the match "{Start}" becomes key "start", and an
					// unknown key is put back bare, giving "Go start!". Replace swaps every copy,
					// so a repeated placeholder is done on its first match.
					string translatePiece = mc[i].Value.Substring(1, mc[i].Value.Length - 2).ToLower();
					string resultPiece = TranslatePiece(translatePiece);
					translated = translated.Replace(mc[i].Value, resultPiece);
				}

				if (LocalizationManager.lastReadLanguage == 8 && LocalizationManager.isRightToLeft(translated))
				{
					translated = LocalizationManager.ReversePhrase(translated);

				}

			}
		}
		catch (Exception e)
		{
			Debug.LogError("Error on translating " + translatable + " [" + e + "]");
		}
		return translated;
	}

	public static string TranslatePiece(string key)
	{
		string value = string.Empty;
		// An empty table triggers Awake on the instance to load language 0 before the lookup.
		if (instance.langDict.Count < 1)
		{
			instance.Awake();
		}
		if (instance.langDict.TryGetValue(key, out value))
		{
			// The spaced form goes first so that " \N " becomes a bare line break without its
			// spaces.
			value = value.Replace(" \\N ", System.Environment.NewLine);
			value = value.Replace("\\N", System.Environment.NewLine);
		}
		else
		{
			return key;
		}
		return value;


	}

	public static int lastReadLanguage = 0;
}
