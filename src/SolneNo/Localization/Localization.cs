/*
 * Localization built on LanguageData assets. Each asset holds its own list of language names and
 * rows of a key plus texts, where a language's index in the asset's list selects the text column.
 * The static Localization class loads every asset under a Resources folder and merges their
 * language names into a de-duplicated list. On selecting a language it builds one dictionary from
 * all assets, then asks every active UILocalizePlus to refresh. The first language is read from
 * the PlayerPrefs key "Language". Get returns the key itself when no text exists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolneNo.Localization
{
    public class LanguageData : ScriptableObject
    {
        /// <summary>
        /// Starts with a single language, the static defualtLanguage.
        /// </summary>
        [SerializeField]
        string[] _languages = new string[] { Localization.defualtLanguage };
        public List<LanguageKeyData> keysData = new List<LanguageKeyData>();

        /// <summary>
        /// Copies references to other's array and list, so both objects share the same data
        /// afterwards. A null argument leaves the defaults in place.
        /// </summary>
        public LanguageData(LanguageData other)
        {
            if (other == null)
            {
                return;
            }
            _languages = other.languages;
            keysData = other.keysData;
        }

        public string[] languages
        {
            get { return _languages; }
        }

        /// <summary>
        /// Index of the language in this asset, or -1 if it is absent or the array is null. That
        /// index is the column read from each row's textsData.
        /// </summary>
        public int GetLanguageId(string language)
        {
            if (_languages != null)
            {
                for (int i = 0; i < _languages.Length; ++i)
                    if (_languages[i] == language) return i;
            }
            return -1;
        }

        /// <summary>
        /// Get dictionary by language or language id
        /// </summary>
        public Dictionary<string, string> GetDictionary(string language)
        {
            return GetDictionary(GetLanguageId(language));
        }
        /// <summary>
        /// Builds a fresh dictionary for one column. For example, with languages {English, French},
        /// the id for "French" is 1 and each row contributes textsData[1]. Rows too short for the
        /// column are skipped. A repeated key keeps its first text and logs an error. An id of -1
        /// yields an empty dictionary.
        /// </summary>
        public Dictionary<string, string> GetDictionary(int languageId)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();

            if (languageId >= 0 && keysData != null)
            {
                for (int i = 0; i < keysData.Count; ++i)
                {
                    if (!dict.ContainsKey(keysData[i].key))
                    {
                        if (languageId < keysData[i].textsData.Length)
                        {
                            dict.Add(keysData[i].key, keysData[i].textsData[languageId]);
                        }
                    }
                    else
                    {
                        Debug.LogError("LanguageData find confict key at " + keysData[i].key);
                    }
                }
            }

            return dict;
        }

        public bool ContainsKey(string key)
        {
            if (keysData != null)
            {
                for (int i = 0; i < keysData.Count; i++)
                {
                    if (keysData[i].key == key)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public string GetText(string key)
        {
            // Reads the global Localization.language, which can itself trigger loading and
            // selecting a language.
            return GetText(key, GetLanguageId(Localization.language));
        }
        public string GetText(string key, string language)
        {
            return GetText(key, GetLanguageId(language));
        }
        /// <summary>
        /// Returns the text of the first matching row that is long enough for the column. A shorter
        /// matching row does not stop the search through later rows. If nothing is found, returns
        /// the key.
        /// </summary>
        public string GetText(string key, int languageId)
        {
            if (keysData != null && languageId >= 0)
            {
                for (int i = 0; i < keysData.Count; ++i)
                {
                    if (keysData[i].key == key)
                    {
                        if (languageId < keysData[i].textsData.Length)
                        {
                            return keysData[i].textsData[languageId];
                        }
                    }
                }
            }
            return key;
        }
    }

    [System.Serializable]
    public class LanguageKeyData
    {
        public string key;
        public string[] textsData;
        public LanguageKeyData(string newkey, string[] newTextsData)
        {
            key = newkey;
            textsData = newTextsData;
        }
    }

    public static class Localization
    {
        #region 給外部使用設定
        /// <summary>
        /// Resources folder that LoadAll searches for LanguageData assets.
        /// </summary>
        public static string localizationFolderPath = "Localization";
        public static string defualtLanguage = "English";
        #endregion

        #region 內部變數
        [System.NonSerialized]
        static List<LanguageData> _loadedDatas;
        static List<string> _languages;
        static string _language;
        static Dictionary<string, string> _dictionary;
        #endregion

        #region 外部讀取變數
        public static List<LanguageData> loadedDatas
        {
            get
            {
                if (!localizationHasBeenSet)
                {
                    LoadData();
                }

                return _loadedDatas;
            }
        }

        public static bool localizationHasBeenSet
        {
            // Needs the selected dictionary to have at least one entry. Until then, loadedDatas
            // and knownLanguages call LoadData on every access, and a language with no texts keeps
            // this false.
            get { return _loadedDatas != null && _loadedDatas.Count > 0 && _dictionary != null && _dictionary.Count > 0; }
        }

        public static List<string> knownLanguages
        {
            get
            {
                if (!localizationHasBeenSet)
                {
                    LoadData();
                }

                return _languages;
            }
        }

        public static string language
        {
            get
            {
                if (string.IsNullOrEmpty(_language))
                {
                    // Order of choice: the stored PlayerPrefs value, then the first known
                    // language, then defualtLanguage. _language is set before selection, so an
                    // unknown stored name is still returned even though SelectLanguage builds no
                    // dictionary for it.
                    _language = PlayerPrefs.GetString("Language", knownLanguages != null && knownLanguages.Count > 0 ? knownLanguages[0] : defualtLanguage);
                    LoadAndSelect(_language);
                }
                return _language;
            }
            set
            {
                // Ignores a value equal to the current field and any language not listed by the
                // loaded assets.
                if (_language != value && knownLanguages.Contains(value))
                {
                    _language = value;
                    LoadAndSelect(value);
                }
            }
        }
        #endregion

        #region 載入資料方法
        /// <summary>
        /// Tries to load the localization file.
        /// </summary>
        public static List<LanguageData> LoadFromResources(bool forceLoad = false)
        {
            // Without forceLoad, data already loaded is kept; forcing rebuilds the list from
            // Resources only.
            if (forceLoad || _loadedDatas == null || _loadedDatas.Count == 0)
            {
                _loadedDatas = new List<LanguageData>();
                // The order of this list decides which asset wins on shared keys in
                // SelectLanguage, because later entries override earlier ones.
                LanguageData[] _loadedLanguageData = Resources.LoadAll<LanguageData>(localizationFolderPath);
                if (_loadedLanguageData != null && _loadedLanguageData.Length > 0)
                {
                    for (int i = 0; i < _loadedLanguageData.Length; i++)
                    {
                        if (_loadedLanguageData[i] != null)
                        {
                            _loadedDatas.Add(_loadedLanguageData[i]);
                        }
                    }
                }
            }

            return _loadedDatas;
        }

        /// <summary>
        /// Add a new LanguageData and load it.
        /// </summary>
        public static void ImportLanguageData(LanguageData newData)
        {
            if (newData == null)
            {
                return;
            }

            // Going through loadedDatas first loads the Resources assets if needed. Imported data
            // is then appended after them, so it overrides them on shared keys.
            if (!loadedDatas.Contains(newData))
            {
                _loadedDatas.Add(newData);
            }

            // Languages are rebuilt from the kept list, including what was added above.
            LoadData();
            // Reading language may already select a language. The forced SelectLanguage then
            // rebuilds the dictionary so it includes the imported data.
            SelectLanguage(language, true);
        }

        /// <summary>
        /// Add new LanguageDatas and load them.
        /// </summary>
        public static void ImportLanguageData(LanguageData[] newDatas)
        {
            if (newDatas == null || newDatas.Length <= 0)
            {
                return;
            }

            foreach (LanguageData param in newDatas)
            {
                if (!loadedDatas.Contains(param))
                {
                    _loadedDatas.Add(param);
                }
            }

            LoadData();
            SelectLanguage(language, true);
        }

        /// <summary>
        /// Rebuilds the known-language list in order of first appearance. For example, asset A
        /// {English, French} and asset B {French, Japanese} give English, French, Japanese.
        /// </summary>
        public static void LoadData(bool forceLoad = false)
        {
            LoadFromResources(forceLoad);
            _languages = new List<string>();

            foreach (LanguageData data in _loadedDatas)
            {
                foreach (string s in data.languages)
                    if (!_languages.Contains(s)) _languages.Add(s);
            }
        }
        #endregion

        #region 載入選取語言方法
        /// <summary>
        /// Select the specified language.
        /// </summary>
        static void SelectLanguage(string targetLanguage, bool forceLoad = false)
        {
            // forceLoad allows a language that no asset lists. Its dictionary then ends up empty.
            if (knownLanguages.Contains(targetLanguage) || forceLoad)
            {
                _language = targetLanguage;
                // The existing dictionary is cleared and reused rather than replaced.
                if (_dictionary == null)
                {
                    _dictionary = new Dictionary<string, string>();
                }
                else
                {
                    _dictionary.Clear();
                }
                foreach (LanguageData data in _loadedDatas)
                {
                    int id = data.GetLanguageId(_language);
                    if (id > -1)
                    {
                        foreach (LanguageKeyData keyPair in data.keysData)
                        {
                            // Rows with no text for this column are skipped, so those keys fall
                            // back to the key in Get.
                            if (id >= keyPair.textsData.Length) continue;
                            if (!_dictionary.ContainsKey(keyPair.key))
                            {
                                _dictionary.Add(keyPair.key, keyPair.textsData[id]);
                            }
                            else
                            {
                                // Across assets the later text wins, which is the opposite of
                                // GetDictionary, where the first duplicate is kept.
                                Debug.LogWarning("Key " + keyPair.key + " in '" + data.name + "' has already added. Will override old content: " + keyPair.textsData[id]);
                                _dictionary[keyPair.key] = keyPair.textsData[id];
                            }
                        }
                    }
                }

                //===localize ui
                UILocalizePlus[] labels = Object.FindObjectsOfType(typeof(UILocalizePlus)) as UILocalizePlus[];
                // FindObjectsOfType returns active objects only. Inactive labels catch up through
                // their own OnEnable.
                foreach (UILocalizePlus ui in labels)
                {
                    ui.OnLocalize();
                }
            }
        }

        /// <summary>
        /// The same forceLoad drives both steps. When true, it reloads from Resources only and
        /// accepts an unknown language.
        /// </summary>
        static void LoadAndSelect(string value, bool forceLoad = false)
        {
            LoadData(forceLoad);
            SelectLanguage(value, forceLoad);
        }
        #endregion

        #region 取值方法
        /// <summary>
        /// Returns the localized value for the specified key.
        /// </summary>
        static public string Get(string key)
        {
            // Before anything is set, this tries to select the stored language, or
            // defualtLanguage, through the setter. Example: with no entry for "BTN_OK",
            // Get("BTN_OK") returns "BTN_OK".
            if (!localizationHasBeenSet) language = PlayerPrefs.GetString("Language", defualtLanguage);
            string val;
            return (_dictionary != null && _dictionary.TryGetValue(key, out val)) ? val : key;
        }
        #endregion
    }
}
