/*
 * Loads a tab-separated localization table from Resources into one dictionary per language and
 * resolves keys against the current one. The starting language comes from the system language, but
 * a language saved in PlayerPrefs overrides it. ChangeLang swaps the dictionary, raises
 * OnLangChanged and persists the choice. A failed lookup returns the key itself.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlvoRo.Client
{
public class LocalizationManager : Singleton<LocalizationManager>
{
	public enum Lang: byte
	{
		English = 0x0,
		Russian,
		German,
		French,
		Italian,
		Spanish,
		Portuguese,
	}

	public event System.Action OnLangChanged = delegate { };

	private Dictionary<Lang, Dictionary<string, string>> db;
	private Lang currentLang;
    private Dictionary<string, string> currentDict;

	public Lang CurrentLang { get { return currentLang; } }

    public LocalizationManager()
    {
        // currentLang defaults to English (value 0) when the system language matches none of
        // these; the checks are mutually exclusive.
        if (Application.systemLanguage == SystemLanguage.Russian)
            currentLang = Lang.Russian;

		if (Application.systemLanguage == SystemLanguage.German)
			currentLang = Lang.German;

		if (Application.systemLanguage == SystemLanguage.French)
			currentLang = Lang.French;

		if (Application.systemLanguage == SystemLanguage.Italian)
			currentLang = Lang.Italian;

		if (Application.systemLanguage == SystemLanguage.Spanish)
			currentLang = Lang.Spanish;

		if (Application.systemLanguage == SystemLanguage.Portuguese)
			currentLang = Lang.Portuguese;

        db = new Dictionary<Lang, Dictionary<string, string>>();
        LoadDB();

        // This must follow LoadDB, because ChangeLang indexes db. If the file is missing, db stays
        // empty and that index throws KeyNotFoundException.
        LoadCurrentLang();
    }

	public void ChangeLang(Lang newLang)
	{
		currentLang = newLang;
        currentDict = db[currentLang];
		OnLangChanged();

		Save();
	}

	public string Get(string key)
	{
        string value;
        if (currentDict.TryGetValue(key, out value))
        {
            return value;
        }

		Debug.LogError(string.Format("LocalizationManager error: key '{0}' not found.", key));

        // A missing key is logged and returned unchanged, so the UI shows the raw key rather than
        // nothing.
        return key;
	}

	private void Save()
	{
		PlayerPrefs.SetInt("LocalizationManager.currentLang", (byte)currentLang);
	}

	private void LoadCurrentLang()
	{
		// The saved value wins; the system-derived language is only the default when nothing has
		// been saved. The cast does not check the range.
		var loadedCurrentLang = (Lang)PlayerPrefs.GetInt("LocalizationManager.currentLang", (byte)currentLang);
		ChangeLang(loadedCurrentLang);
	}

	private void LoadDB()
	{
        db.Clear();

        //change if need add new language
		var file = Resources.Load("localization") as TextAsset;
		if (file == null)
		{
			Debug.LogError("LocalizationManager error: Cannot open localization file.");
			return;
		}

		var lines = file.text.Split('\n');

		db.Add(Lang.English, new Dictionary<string, string>());
		db.Add(Lang.Russian, new Dictionary<string, string>());
		db.Add(Lang.German, new Dictionary<string, string>());
		db.Add(Lang.French, new Dictionary<string, string>());
		db.Add(Lang.Italian, new Dictionary<string, string>());
		db.Add(Lang.Spanish, new Dictionary<string, string>());
		db.Add(Lang.Portuguese, new Dictionary<string, string>());

		foreach (var line in lines)
		{
			// Empty lines, such as one after a trailing newline, are skipped.
			if (string.IsNullOrEmpty(line))
			{
				continue;
			}

			// Column 0 is the key; columns 1–7 are English, Russian, German, French, Italian,
			// Spanish and Portuguese. A line with fewer than 8 columns throws
			// IndexOutOfRangeException, and a repeated key makes Add throw ArgumentException.
			var records = line.Split('\t');

			//change if need add new language
			db[Lang.English].Add(records[0], records[1]);
			db[Lang.Russian].Add(records[0], records[2]);
			db[Lang.German].Add(records[0], records[3]);
			db[Lang.French].Add(records[0], records[4]);
			db[Lang.Italian].Add(records[0], records[5]);
			db[Lang.Spanish].Add(records[0], records[6]);
			db[Lang.Portuguese].Add(records[0], records[7]);
		}
	}
}
}
