// Stand-in for Localization's LocalizedStringDatabase (UnityEngine.Localization): the string
// tables, one file each: Assets/Res/Localization/<Table>.json = {"entries": [{"id": 3, "key":
// "mHold", "en": "Hold", "zh-CN": "按住"}]}. An entry is found by key or by key id; a lookup by key
// id alone searches the tables in name order. Arguments fill {0}... of the text. A missing table,
// entry or translation logs an error and gives "No translation found for 'key' in Table".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization
{
    /// <summary>
    /// Reads each JSON file in the data folder's Res/Localization once, on first use, into a table
    /// named after the file, with tables kept in ordinal name order. It then resolves an entry by
    /// key or id for a locale, filling arguments with the invariant culture. When several entries
    /// match, the first one in that order wins. The package instead loads its string tables through
    /// Addressables.
    /// </summary>
    public class LocalizedStringDatabase
    {
        private sealed class Entry
        {
            public uint Id;
            public string Key;
            public readonly Dictionary<string, string> Texts = new Dictionary<string, string>();
        }

        private SortedDictionary<string, List<Entry>> _tables;

        internal LocalizedStringDatabase()
        {
        }

        internal void LoadTables()
        {
            if (_tables != null)
            {
                return;
            }
            _tables = new SortedDictionary<string, List<Entry>>(StringComparer.Ordinal);
            string folder = Path.Combine(Application.dataPath, "Res", "Localization");
            if (!Directory.Exists(folder))
            {
                Debug.LogError($"No string tables: {folder} is missing");
                return;
            }
            foreach (string file in Directory.GetFiles(folder, "*.json"))
            {
                using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file), AssetLoader.JsonOptions))
                {
                    List<Entry> entries = new List<Entry>();
                    foreach (JsonElement item in document.RootElement.GetProperty("entries").EnumerateArray())
                    {
                        Entry entry = new Entry();
                        foreach (JsonProperty property in item.EnumerateObject())
                        {
                            if (property.Name == "id")
                            {
                                entry.Id = property.Value.GetUInt32();
                            }
                            else if (property.Name == "key")
                            {
                                entry.Key = property.Value.GetString();
                            }
                            else
                            {
                                entry.Texts[property.Name] = property.Value.GetString();
                            }
                        }
                        entries.Add(entry);
                    }
                    _tables[Path.GetFileNameWithoutExtension(file)] = entries;
                }
            }
        }

        public AsyncOperationHandle<string> GetLocalizedString(string tableName, string key, params object[] arguments)
        {
            return Lookup(tableName, x => x.Key == key, key, arguments);
        }

        public AsyncOperationHandle<string> GetLocalizedString(string tableName, uint keyId, params object[] arguments)
        {
            return Lookup(tableName, x => x.Id == keyId, keyId.ToString(), arguments);
        }

        public AsyncOperationHandle<string> GetLocalizedString(uint keyId, params object[] arguments)
        {
            return Lookup(null, x => x.Id == keyId, keyId.ToString(), arguments);
        }

        // The locale is the one selected when asked; the text is looked up when the handle completes.
        private AsyncOperationHandle<string> Lookup(string tableName, Func<Entry, bool> match, string key, object[] arguments)
        {
            Locale locale = LocalizationSettings.SelectedLocale;
            return Addressables.ResourceManager.StartOperation<string>($"GetLocalizedString({tableName}, {key})",
                () => Resolve(tableName, match, key, locale, arguments));
        }

        // A null table name searches every table.
        private string Resolve(string tableName, Func<Entry, bool> match, string key, Locale locale, object[] arguments)
        {
            LoadTables();
            IEnumerable<List<Entry>> tables = tableName == null ? _tables.Values
                : _tables.TryGetValue(tableName, out List<Entry> table) ? new[] { table }
                : Enumerable.Empty<List<Entry>>();
            Entry entry = tables.SelectMany(x => x).FirstOrDefault(match);
            if (entry == null || !entry.Texts.TryGetValue(locale.name, out string text))
            {
                string fallback = $"No translation found for '{key}' in {tableName ?? "any table"}";
                Debug.LogError($"{fallback} ({locale.name})");
                return fallback;
            }
            return arguments != null && arguments.Length > 0 ? string.Format(CultureInfo.InvariantCulture, text, arguments) : text;
        }

        internal string Resolve(string tableName, uint keyId, Locale locale)
        {
            return Resolve(tableName, x => x.Id == keyId, keyId.ToString(), locale, null);
        }
    }
}
