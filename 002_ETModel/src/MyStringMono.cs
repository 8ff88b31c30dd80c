/*
 * LocalizeString variant that builds its string reference in code instead of taking it from the
 * inspector. Awake names the table after helperType and can swap the Text font to the runtime
 * helper's font. It then resolves the key either from the Text's own content or from idInExcel,
 * using the static or runtime helper. When auto is set, it creates the update event and writes
 * each localized result into the Text. The public methods only forward listener changes to
 * UpdateString.
 */
using UnityEngine;
using UnityEngine.Localization.Components;
using Sirenix.OdinInspector;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Localization;

namespace ETModel
{
    public class MyStringMono : LocalizeString
    {
        [GUIColor(0.5f, 1f, 1f)]
        [BoxGroup("选项")]
        [PropertyTooltip("替换Font")]
        public bool changeFont = true;

        [GUIColor(0.5f, 1f, 1f)]
        [BoxGroup("选项")]
        [PropertyTooltip("Excel中的ID")]
        public uint idInExcel;

        [GUIColor(0.5f, 1f, 1f)]
        [BoxGroup("选项")]
        [PropertyTooltip("Excel表类型")]
        public LocalEditorHelperType helperType;

        [GUIColor(0.5f, 1f, 1f)]
        [BoxGroup("选项")]
        [PropertyTooltip("是否自动绑定Text")]
        public bool auto;

        [GUIColor(0.5f, 1f, 1f)]
        [BoxGroup("选项")]
        [PropertyTooltip("使用Text中的Key")]
        public bool useTextKey;

        /// <summary>
        /// When auto is set, UpdateString is replaced by a new event whose only listener is
        /// AutoString, so any inspector-assigned listeners are dropped.
        /// </summary>
        void Awake()
        {
            if (auto)
            {
                UpdateString = new LocalizationUnityEvent();
                UpdateString.AddListener(AutoString);
            }

            // The reference is rebuilt on every Awake; the table name is the enum member name,
            // e.g. StaticString gives "StaticString".
            StringReference = new LocalizedStringReference();

            // The table name is the enum member name, e.g. RuntimeString gives "RuntimeString".
            StringReference.TableName = helperType.ToString();

            if (changeFont)
            {
                Text text = GetComponent<Text>();
                if (text)
                {
                    // The font always comes from runtimeOne, even when helperType is StaticString.
                    text.font = LocalEditorHelper.runtimeOne.font;
                }
                else
                {
                    Log.Error("无法找到Text");
                }
            }
            if (useTextKey)
            {
                string key = "";
                Text text = GetComponent<Text>();
                if (text)
                {
                    // Only the text before the first '\r' becomes the key, lowercased below; e.g.
                    // "Play\r\nNow" gives "play".
                    key = text.text.Split('\r')[0];
                }
                else
                {
                    Log.Error("无法找到Text");
                }

                // Only StaticString and RuntimeString assign KeyId; any other helperType leaves
                // the freshly created reference without a key.
                switch (helperType)
                {
                    case LocalEditorHelperType.StaticString:
                        StringReference.KeyId = LocalEditorHelper.staticOne.GetByExcelKey(key.ToLower());
                        break;

                    case LocalEditorHelperType.RuntimeString:
                        StringReference.KeyId = LocalEditorHelper.runtimeOne.GetByExcelKey(key.ToLower());
                        break;
                }
            }

            else
            {
                switch (helperType)
                {
                    case LocalEditorHelperType.StaticString:
                        StringReference.KeyId = LocalEditorHelper.staticOne.GetByExcelId(idInExcel);
                        break;

                    case LocalEditorHelperType.RuntimeString:
                        StringReference.KeyId = LocalEditorHelper.runtimeOne.GetByExcelId(idInExcel);
                        break;
                }
            }

            // ForceUpdate runs only when an update event exists, which after the auto branch is
            // always the case.
            if (UpdateString != null)
            {
                ForceUpdate();
            }
        }

        void AutoString(string str)
        {
            Text text = GetComponent<Text>();
            if (text)
            {
                text.text = str;
            }
        }

        void OnDestroy()
        {
            if (auto)
            {
                // Removes AutoString only under the same auto condition that added it in Awake.
                UpdateString?.RemoveListener(AutoString);
            }
        }

        /// <summary>
        /// These wrappers use UpdateString directly, so they need it to be non-null, which holds
        /// after Awake when auto is set.
        /// </summary>
        public void UpdateStringAddListener(UnityAction<string> call)
        {
            UpdateString.AddListener(call);
        }

        public void UpdateStringRemoveListener(UnityAction<string> call)
        {
            UpdateString.RemoveListener(call);
        }

        public void UpdateStringRemoveAllListener()
        {
            UpdateString.RemoveAllListeners();
        }
    }
}
