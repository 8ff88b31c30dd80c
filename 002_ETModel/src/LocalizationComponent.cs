/*
 * Wraps Unity's Localization package: it switches the selected locale and fetches strings from the
 * package's string database. The constructor copies id dictionaries from
 * LocalEditorHelper.runtimeOne and staticOne and runs their initAction callbacks. Both
 * language-change methods run those callbacks again after selecting a new locale.
 * ExcelIDGetLocalizedString turns a numeric id into a table entry key through one of those
 * dictionaries, fetches the text and caches it per locale, helper type and id. The remaining
 * GetLocalizedString overloads pass straight through to the string database and return its async
 * handles.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.ResourceManagement.AsyncOperations;
using ICSharpCode.SharpZipLib.Zip;

namespace ETModel
{
    public class LocalizationComponent : EtComponent
    {
        public const string English = "en";
        public const string Chinease = "zh-CN";
        /// <summary>
        /// Maps an id to (table id, entry key) for runtime strings; ExcelIDGetLocalizedString reads
        /// the entry key.
        /// </summary>
        public Dictionary<uint, (uint idTableInExcel, string)> runtimeKeyDict;
        public Dictionary<uint, (uint idTableInExcel, string)> staticKeyDict;

        //语言+类型+唯一id
        public Dictionary<(Locale, string, uint), string> stringCaches;

        /// <summary>
        /// Forwards the package's own initialization handle; awaiting it tells when locales and
        /// tables are ready.
        /// </summary>
        public AsyncOperationHandle<LocalizationSettings>? InitializationOperation => LocalizationSettings.InitializationOperation;

        public override void Dispose()
        {
            runtimeKeyDict.Clear();
            stringCaches.Clear();

            base.Dispose();
        }

        public void ChangeLanguage(string language)
        {
            foreach (var locale in LocalizationSettings.Instance.GetAvailableLocales().Locales)
            {
                // Matches on locale.name, ignoring case under the current culture; the first match
                // wins, and an unknown name changes nothing and runs no callbacks.
                if (string.Compare(language, locale.name, System.StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    Log.Debug("设置语言为 " + locale.name);
                    LocalizationSettings.Instance.SetSelectedLocale(locale);


                    // Re-runs both helpers' init callbacks after the locale change; a null
                    // callback is skipped.
                    LocalEditorHelper.runtimeOne.initAction?.Invoke();
                    LocalEditorHelper.staticOne.initAction?.Invoke();
                    break;
                }
            }
        }

        public void ChangeLanguage(int index)
        {
            // Out-of-range indexes, negatives included, return silently; with three locales only 0
            // to 2 are accepted.
            if (index < 0 || index > LocalizationSettings.AvailableLocales.Locales.Count - 1)
                return;


            Log.Debug("设置语言为 " + LocalizationSettings.AvailableLocales.Locales[index].name);
            LocalizationSettings.Instance.SetSelectedLocale(LocalizationSettings.Instance
                .GetAvailableLocales().Locales[index]);

            LocalEditorHelper.runtimeOne.initAction?.Invoke();
            LocalEditorHelper.staticOne.initAction?.Invoke();
        }


        public LocalizationComponent()
        {
            // Takes the dictionaries returned by GetIdDict at construction time; the string cache
            // starts empty.
            runtimeKeyDict = LocalEditorHelper.runtimeOne.GetIdDict();
            staticKeyDict = LocalEditorHelper.staticOne.GetIdDict();
            stringCaches = new Dictionary<(Locale, string, uint), string>();

            LocalEditorHelper.runtimeOne.initAction?.Invoke();
            LocalEditorHelper.staticOne.initAction?.Invoke();
        }

        public async ETTask<string> ExcelIDGetLocalizedString(uint keyIdInExcel, LocalEditorHelperType helperType)
        {
            // The enum member's name serves as the cache tag and, below, as the string table name.
            var helperTypeString = helperType.ToString();

            // Cached strings stay correct across language changes because the current locale is
            // part of the cache key.
            if (stringCaches.TryGetValue((LocalizationSettings.SelectedLocale, helperTypeString, keyIdInExcel),
                out var cache))
            {
                return cache;
            }
            //语言+类型+唯一id


            Dictionary<uint, (uint idTableInExcel, string key)> idDict;

            switch (helperType)
            {
                case LocalEditorHelperType.StaticString:
                    idDict = staticKeyDict;
                    break;
                case LocalEditorHelperType.RuntimeString:
                    idDict = runtimeKeyDict;
                    break;
                // Any helper type other than the two handled gets an empty map, so the lookup
                // below fails and the method returns null.
                default:
                    Log.Error("无对应idDict");
                    idDict = new Dictionary<uint, (uint idTableInExcel, string)>();
                    break;
            }

            if (idDict.TryGetValue(keyIdInExcel, out var key))
            {
                // Item2 is the entry key within that table. Only successful lookups are cached,
                // under the locale they were asked in.
                var locale = LocalizationSettings.SelectedLocale;
                // The table is named after the helper type, e.g. StaticString, and the entry is
                // looked up by its string key; ToEtTask turns the async handle into an awaitable
                // ETTask.
                var result = await LocalizationSettings.StringDatabase.GetLocalizedString(helperTypeString, key.Item2).ToEtTask();
                //添加缓存并返回
                stringCaches[(locale, helperTypeString, keyIdInExcel)] = result;
                return result;
            }

            // An unknown id is logged and yields null, so callers must handle a null string.
            Log.Error($"没有找到对应的 keyIdInExcel ：{keyIdInExcel}");
            return null;
        }

        public virtual AsyncOperationHandle<string> GetLocalizedString(string tableName, uint keyId)
        {
            // Plain pass-through; being virtual, a subclass can override where lookups go.
            return LocalizationSettings.StringDatabase.GetLocalizedString(tableName, keyId);
        }

        public virtual AsyncOperationHandle<string> GetLocalizedString(string tableName, string key)
        {
            return LocalizationSettings.StringDatabase.GetLocalizedString(tableName, key);
        }

        public virtual AsyncOperationHandle<string> GetLocalizedString(uint keyId)
        {
            return LocalizationSettings.StringDatabase.GetLocalizedString(keyId);
        }

        /// <summary>
        /// 获取带参数的多语言
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="keyId"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public virtual AsyncOperationHandle<string> GetLocalizedString(string tableName, uint keyId, int n)
        {
            // n is forwarded to the string database as an extra argument for the entry to use.
            return LocalizationSettings.StringDatabase.GetLocalizedString(tableName, keyId, n);
        }

        public virtual AsyncOperationHandle<string> GetLocalizedString(string tableName, string key, int n)
        {
            return LocalizationSettings.StringDatabase.GetLocalizedString(tableName, key, n);
        }

        public virtual AsyncOperationHandle<string> GetLocalizedString(uint keyId, int n)
        {
            return LocalizationSettings.StringDatabase.GetLocalizedString(keyId, n);
        }
    }
}
