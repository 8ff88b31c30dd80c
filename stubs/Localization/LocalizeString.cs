// Stand-in for Localization's LocalizeString and LocalizationUnityEvent (UnityEngine.Localization.
// Components): a component that resolves StringReference in the selected locale and hands the
// text to UpdateString, on ForceUpdate and again whenever the locale changes while it is enabled
// (or, on enable, if it changed while it was not).
using System;
using UnityEngine.Events;

namespace UnityEngine.Localization.Components
{
    [Serializable]
    public class LocalizationUnityEvent : UnityEvent<string>
    {
    }

    public class LocalizeString : MonoBehaviour
    {
        [SerializeField]
        private LocalizedStringReference m_StringReference = new LocalizedStringReference();

        [SerializeField]
        private LocalizationUnityEvent m_UpdateString = new LocalizationUnityEvent();

        private Locale _updatedLocale;

        public LocalizedStringReference StringReference
        {
            get { return m_StringReference; }
            set { m_StringReference = value; }
        }

        public LocalizationUnityEvent UpdateString
        {
            get { return m_UpdateString; }
            set { m_UpdateString = value; }
        }

        private void OnEnable()
        {
            LocalizationSettings.SelectedLocaleChanged += OnSelectedLocaleChanged;
            if (_updatedLocale != null && _updatedLocale != LocalizationSettings.SelectedLocale)
            {
                ForceUpdate();
            }
        }

        private void OnDisable()
        {
            LocalizationSettings.SelectedLocaleChanged -= OnSelectedLocaleChanged;
        }

        private void OnSelectedLocaleChanged(Locale locale)
        {
            ForceUpdate();
        }

        public void ForceUpdate()
        {
            if (string.IsNullOrEmpty(StringReference?.TableName))
            {
                Debug.LogError($"LocalizeString on {name}: no string table set");
                return;
            }
            _updatedLocale = LocalizationSettings.SelectedLocale;
            string text = LocalizationSettings.StringDatabase.Resolve(StringReference.TableName, StringReference.KeyId, _updatedLocale);
            UpdateString?.Invoke(text);
        }
    }
}
