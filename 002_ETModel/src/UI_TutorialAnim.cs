/*
 * Tutorial overlay whose methods point the hold-hint text at a localized string and then refresh
 * it. Tutorial_0 and Tutorial_3 each make a new reference into the static string table, fill in
 * its table and key, and call ForceUpdate. Tutorial_PlayOnce removes the whole object, but only if
 * isPlayOnce is set.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;

namespace ETModel
{
    public class UI_TutorialAnim : MonoBehaviour
    {
        public RectTransform inputDot2;
        public RectTransform inputDotLineRect;
        public LineRenderer inputDotLine;
        public Vector2 offsetmodifier;
        public Vector3[] posList;
        public Animator animator;
        public MyStringMono stringMono;

        public MyStringMono mHoldTextStringMono;

        public bool toggle;
        public bool isPlayOnce; //在npcControllerNewMap里可以播放控制这个字段是否播放。播放一次销毁。

        void Update()
        {
        }

        [Button("TestPlay")]
        public void PlayAnim()
        {
            if (animator == null) return;
        }

        /// <summary>
        /// Shows the text for the excel key "mHold".
        /// </summary>
        public void Tutorial_0()
        {
            // Each call makes a new reference rather than changing the shared one.
            LocalizedStringReference localizedString = new LocalizedStringReference();
            string tableName = LocalEditorHelperType.StaticString.ToString();
            mHoldTextStringMono.StringReference = localizedString;
            localizedString.TableName = tableName;
            localizedString.KeyId = LocalEditorHelper.staticOne.GetByExcelKey("mHold");
            // ForceUpdate runs after the table and key are set, so the text refreshes at once.
            mHoldTextStringMono.ForceUpdate();
        }

        /// <summary>
        /// Same steps as Tutorial_0, but for the excel key "mRelease".
        /// </summary>
        public void Tutorial_3()
        {
            LocalizedStringReference localizedString = new LocalizedStringReference();
            string tableName = LocalEditorHelperType.StaticString.ToString();
            mHoldTextStringMono.StringReference = localizedString;
            localizedString.TableName = tableName;
            localizedString.KeyId = LocalEditorHelper.staticOne.GetByExcelKey("mRelease");
            mHoldTextStringMono.ForceUpdate();
        }
        
        public void Tutorial_PlayOnce()
        {
            // When the flag is off the tutorial stays in the scene and the call does nothing.
            if (isPlayOnce)
            {
                Game.Destroy(gameObject);
            }
        }
    }
}
