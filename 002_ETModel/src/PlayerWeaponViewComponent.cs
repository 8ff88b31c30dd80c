/*
 * Drives the weapon combo feedback UI. OnAwake resolves an animator, two texts and a slider by
 * name among the descendants of the parent's GameObject. The other methods then use these
 * references: score changes rewrite the collected-score text, combo events set localized combo
 * text and play an animation, and game end hides the combo text. OnAwake must run before the other
 * methods, since they dereference these fields.
 */
using UnityEngine;
using UnityEngine.UI;
using ETModel.ExtesionMethod;
using ETModel.Common;
using ETModel;

namespace ETModel
{
    public class PlayerWeaponViewComponent : EtComponent
    {
        [InjectUnity]
        public Animator uI_ComboInfo;

        [InjectUnity]
        public Text collectText;


        [InjectUnity]
        public Text comboInfoText;

        [InjectUnity]
        public Slider strenthSlider;

        /// <summary>
        /// Each lookup passes the current field value, the parent's transform and a child name that
        /// matches the field name.
        /// </summary>
        public void OnAwake()
        {
            this.uI_ComboInfo = GameObjectLinqEx.GetComponentFromDescendants<Animator, Transform>(this.uI_ComboInfo, this.Parent.GameObject.transform, "uI_ComboInfo");
            this.collectText = GameObjectLinqEx.GetComponentFromDescendants<Text, Transform>(this.collectText, this.Parent.GameObject.transform, "collectText");
            this.comboInfoText = GameObjectLinqEx.GetComponentFromDescendants<Text, Transform>(this.comboInfoText, this.Parent.GameObject.transform, "comboInfoText");
            this.strenthSlider = GameObjectLinqEx.GetComponentFromDescendants<Slider, Transform>(this.strenthSlider, this.Parent.GameObject.transform, "strenthSlider");
        }

        public void OnWeaponUnitDataChange(WeaponUnitData data)
        {
            // Shows the total combo score, formatted by the helper.
            this.collectText.text = MathfHelper.KMFormart2(data.totalComboScore);
        }

        public void OnGameEnd()
        {
            // Hides the combo text; nothing in this component re-enables it.
            this.comboInfoText.enabled = false;
        }

        /// <summary>
        /// Branch priority is isfar first, then hitStars, then isQuick. Every branch awaits the
        /// localized string before setting the text and playing the same animation state.
        /// </summary>
        public async ETVoid ShowComboInfo(int comboCount, int score, bool isQuick, bool isfar, bool hitStars = false)
        {
            if (isfar)
            {
                this.comboInfoText.text = string.Format(await Game.Scene.GetComponent<LocalizationComponent>().ExcelIDGetLocalizedString(10, LocalEditorHelperType.RuntimeString));
                this.uI_ComboInfo.Play("UI_ComboInfo");
            }
            else if (!hitStars)
            {
                if (isQuick)
                {
                    if (score <= 0)
                    {
                        // Integer division gives the multiplier, so a score of 25 shows 1 + 2 = 3,
                        // and a score of -5 shows 1 + 0 = 1.
                        this.comboInfoText.text = string.Format(await Game.Scene.GetComponent<LocalizationComponent>().ExcelIDGetLocalizedString(3, LocalEditorHelperType.RuntimeString), 1 + score / 10);
                        this.uI_ComboInfo.Play("UI_ComboInfo");
                    }
                    else
                    {
                        this.comboInfoText.text = string.Format(await Game.Scene.GetComponent<LocalizationComponent>().ExcelIDGetLocalizedString(3, LocalEditorHelperType.RuntimeString), 1 + score / 10);
                        this.uI_ComboInfo.Play("UI_ComboInfo");
                    }
                }
                else
                {
                    // The plain combo message takes the combo count as its format argument.
                    this.comboInfoText.text = string.Format(await Game.Scene.GetComponent<LocalizationComponent>().ExcelIDGetLocalizedString(11, LocalEditorHelperType.RuntimeString), comboCount);
                    this.uI_ComboInfo.Play("UI_ComboInfo");
                }
            }
            else
            {
                this.comboInfoText.text = string.Format(await Game.Scene.GetComponent<LocalizationComponent>().ExcelIDGetLocalizedString(9, LocalEditorHelperType.RuntimeString));
                this.uI_ComboInfo.Play("UI_ComboInfo");
            }
        }

    }
}
