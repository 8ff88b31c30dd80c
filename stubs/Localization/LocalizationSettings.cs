// Stand-in for Localization's LocalizationSettings (UnityEngine.Localization): the locales "en" and
// "zh-CN" (in that order), the selected one ("en" until one is set) with a notification when it
// changes, and the string database. InitializationOperation completes on a later frame, once the
// string tables are read. Engine.Reset starts over with fresh settings.
using System;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization
{
    public class LocalizationSettings
    {
        private static LocalizationSettings _instance;

        private readonly LocalesProvider _locales = new LocalesProvider(new[] { new Locale("en"), new Locale("zh-CN") });
        private readonly LocalizedStringDatabase _stringDatabase = new LocalizedStringDatabase();
        private AsyncOperationHandle<LocalizationSettings>? _initialization;
        private Locale _selectedLocale;

        static LocalizationSettings()
        {
            Engine.OnReset += () =>
            {
                _instance = null;
                SelectedLocaleChanged = null;
            };
        }

        // Raised with the new locale by SetSelectedLocale.
        public static event Action<Locale> SelectedLocaleChanged;

        public static LocalizationSettings Instance => _instance ?? (_instance = new LocalizationSettings());

        public static AsyncOperationHandle<LocalizationSettings> InitializationOperation
        {
            get
            {
                LocalizationSettings settings = Instance;
                if (settings._initialization == null)
                {
                    settings._initialization = Addressables.ResourceManager.StartOperation<LocalizationSettings>("Localization initialization", () =>
                    {
                        settings._stringDatabase.LoadTables();
                        return settings;
                    });
                }
                return settings._initialization.Value;
            }
        }

        public static LocalesProvider AvailableLocales => Instance.GetAvailableLocales();

        public static LocalizedStringDatabase StringDatabase => Instance._stringDatabase;

        public static Locale SelectedLocale
        {
            get { return Instance._selectedLocale ?? AvailableLocales.Locales[0]; }
            set { Instance.SetSelectedLocale(value); }
        }

        public LocalesProvider GetAvailableLocales()
        {
            return _locales;
        }

        public void SetSelectedLocale(Locale locale)
        {
            if (locale == SelectedLocale)
            {
                return;
            }
            _selectedLocale = locale;
            SelectedLocaleChanged?.Invoke(locale);
        }
    }
}
