/*
 * Two in-level UI panels. LevelDataPanel shows the current and next level numbers and maps the
 * player weapon's height to a progress slider and a distance label every frame; after a short
 * delay it spawns a tutorial hint, which it hides on the first pointer-down. PlayerDataPanel draws
 * the combo slider with three star thresholds, animates energy and combo changes with DOTween,
 * awards stars and opens the back menu. PlayerDataPanel picks random colours in its Awake, and
 * LevelDataPanel copies them, so the two panels match only when PlayerDataPanel has awoken first.
 * Both subscribe to named events on Game.DelegateComponent under their InstanceId and drop every
 * subscription in Dispose.
 */
namespace ETModel
{
    using DG.Tweening;
    using ETModel.Common;
    using ETModel.ExtesionMethod;
    using System;
    using UniRx.Async;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using static UnityEngine.Random;
    using UnityEngine.ResourceManagement.ResourceProviders;
    /// <summary>
    /// Driven by the ET object systems nested below: AwakeSys passes in the window layer once, and
    /// UpdateSys calls Update every frame.
    /// </summary>
    public class LevelDataPanel : UIBaseComponent
    {
        /// <summary>
        /// The InjectUnity fields are resolved in Awake by finding the child object of the same
        /// name under the parent's transform, so renaming a child breaks the lookup.
        /// </summary>
        [InjectUnity] public Text tavelDistanceText;
        [InjectUnity] public Text levelThisText;
        [InjectUnity] public Text levelNextText;
        [InjectUnity] public Slider tavelSlider;
        [InjectUnity] public Image levelThis;
        [InjectUnity] public Image levelNext;
        [InjectUnity] public Image sliderFill;
        /// <summary>
        /// Cached once in Awake; Update does nothing while it is null, so a unit spawned later is
        /// never picked up.
        /// </summary>
        public PlayerUnitEt playerUnit;
        public PropComponent propComponent;
        public UI_TutorialAnim ui_TutorialAnim;
        /// <summary>
        /// UnSubAll is keyed by InstanceId, so it also removes the pointer-down handler added at
        /// the end of Awake. The hint is parented outside this panel's own object, so it has to be
        /// destroyed here explicitly.
        /// </summary>
        public override void Dispose()
        {
            Game.DelegateComponent.UnSubAll(this.InstanceId);
            this.tavelDistanceText = null;
            this.levelThisText = null;
            this.tavelSlider = null;
            this.levelNextText = null;
            this.playerUnit = null;
            if (ui_TutorialAnim)
            {
                Game.Destroy(ui_TutorialAnim.gameObject);
                ui_TutorialAnim = null;
            }
            base.Dispose();
        }
        /// <summary>
        /// async void, so callers cannot await it and exceptions are not passed back to them. Work
        /// after each await may run after Dispose, which is why later steps check the panel again.
        /// </summary>
        private async void Awake(EWindowLayer layer)
        {
            this.defaultLayer = layer;
            // Each lookup is given the current field value along with the child name to search
            // for.
            this.tavelDistanceText = GameObjectLinqEx.GetComponentFromDescendants<Text, Transform>(this.tavelDistanceText, this.Parent.GameObject.transform, "tavelDistanceText");
            this.levelThisText = GameObjectLinqEx.GetComponentFromDescendants<Text, Transform>(this.levelThisText, this.Parent.GameObject.transform, "levelThisText");
            this.levelNextText = GameObjectLinqEx.GetComponentFromDescendants<Text, Transform>(this.levelNextText, this.Parent.GameObject.transform, "levelNextText");
            this.tavelSlider = GameObjectLinqEx.GetComponentFromDescendants<Slider, Transform>(this.tavelSlider, this.Parent.GameObject.transform, "tavelSlider");
            this.levelThis = GameObjectLinqEx.GetComponentFromDescendants<Image, Transform>(this.levelThis, this.Parent.GameObject.transform, "levelThis");
            this.levelNext = GameObjectLinqEx.GetComponentFromDescendants<Image, Transform>(this.levelNext, this.Parent.GameObject.transform, "levelNext");
            this.sliderFill = GameObjectLinqEx.GetComponentFromDescendants<Image, Transform>(this.sliderFill, this.Parent.GameObject.transform, "sliderFill");
            this.playerUnit = Game.UnitComponent.GetEntity<PlayerUnitEt>();
            var player = Game.UnitComponent.GetEntity<PlayerEt>();
            if (player)
            {
                levelThisText.text = $"{player.playerDt.levelThis}";
                // The next level is always shown as the current level plus one, e.g. 3 gives "4".
                levelNextText.text = $"{player.playerDt.levelThis + 1}";
                var playerDataPanel = Game.UIComponent.Get<PlayerDataPanel>().GetComponent<PlayerDataPanel>();
                if (playerDataPanel)
                {
                    // Outline takes the HDR colour and the body takes the darker one, the same
                    // pairing PlayerDataPanel applies to its own fill and back button.
                    levelThis.material.SetColor("_OutlineColor", playerDataPanel.LevelRNDColor);
                    sliderFill.material.SetColor("_OutlineColor", playerDataPanel.LevelRNDColor);
                    levelThis.material.SetColor("_Color", playerDataPanel.LevelRNDColor2);
                    sliderFill.material.SetColor("_Color", playerDataPanel.LevelRNDColor2);
                }               
                // The player is fetched again after the wait, since the entity may have changed or
                // gone in the meantime.
                await UniTask.Delay(30);
                if (Game.UnitComponent.GetEntity<PlayerEt>(out player))
                {
                    // Early levels (below 4) wait an extra 3 seconds: at level 2 the hint appears
                    // about 3.03 s after Awake, and at level 5 about 30 ms after.
                    if (player.playerDt.levelThis < 4)
                    {
                        await UniTask.Delay(TimeSpan.FromSeconds(3));
                    }
                }
                // A panel disposed during the waits shows no hint.
                if (this && Game.UnitComponent.GetEntity<PlayerUnitEt>(out var pUnit))
                {
                    // Parented to the parent of the panel's parent, with worldPositionStays false.
                    var param = new InstantiationParameters(this.Parent.GameObject.transform.parent, false);
                    var tutorialGo = await Game.AAComponent.Instantiate("UI_Tutorial", param, true).ToEtTask();
                    // The panel may have been disposed while the asset loaded; the new object is
                    // destroyed so it is not left behind.
                    if (!this)
                    {
                        Game.Destroy(tutorialGo);
                        return;
                    }
                    ui_TutorialAnim = tutorialGo.GetComponent<UI_TutorialAnim>();
                    (ui_TutorialAnim.transform as RectTransform).anchoredPosition = (pUnit.CurWeapon.GameObject.transform.position + new Vector3(-100, 0, 0));
                    ui_TutorialAnim?.PlayAnim();
                    // Subscribed only once a hint exists, so OnInputBuffer always has something to
                    // hide.
                    Game.DelegateComponent.Sub<bool>(this.InstanceId, OnInputBuffer, "OnInputPointerDown");
                }
            }
        }
        /// <summary>
        /// Hides the hint by moving it far off-screen rather than destroying it. The object stays
        /// alive until Dispose, and later pointer-downs just repeat the move.
        /// </summary>
        private void OnInputBuffer(bool isPointerDown)
        {
            if (ui_TutorialAnim && isPointerDown)
            {
                ui_TutorialAnim.gameObject.transform.position = new Vector3(5555, 5555, 1000);
            }
        }
        /// <summary>
        /// Closing and showing have no transition; both return a default task.
        /// </summary>
        public override ETTask OnClosing()
        {
            return default(ETTask);
        }
        public override ETTask OnShowing()
        {
            return default(ETTask);
        }

        /// <summary>
        /// Example: a weapon y of -50 with endPosYCoord -200 puts the slider at 0.25. The distance
        /// is the floored depth below zero times ten, so y -12.7 gives 12 and then 120 before
        /// formatting and the "m" suffix, while any y above 0 reads as 0.
        /// </summary>
        private void Update()
        {
            if (playerUnit)
            {
                tavelSlider.value = playerUnit.CurWeapon.GameObject.transform.position.y / playerUnit.data.endPosYCoord;
                this.tavelDistanceText.text = MathfHelper.KMFormart2Vriant(Mathf.FloorToInt(-Mathf.Min(0, playerUnit.CurWeapon.GameObject.transform.position.y)) * 10) + "m";
            }
        }

        /// <summary>
        /// Bridges the ET Awake event, which carries the layer, to the private Awake.
        /// </summary>
        [ObjectSystem]
        private class AwakeSys : AwakeSystem<LevelDataPanel, EWindowLayer>
        {
            public override void Awake(LevelDataPanel self, EWindowLayer layer)
            {
                self.Awake(layer);
            }
        }

        /// <summary>
        /// Runs Update on each tick of the ET update loop.
        /// </summary>
        [ObjectSystem]
        private class UpdateSys : UpdateSystem<LevelDataPanel>
        {
            public override void Update(LevelDataPanel self)
            {
                self.Update();
            }
        }
    }
    /// <summary>
    /// Combo slider panel. Its Awake must run before LevelDataPanel's so that LevelRNDColor and
    /// LevelRNDColor2 are set when they are read.
    /// </summary>
    public class PlayerDataPanel : UIBaseComponent
    {
        #region API
        /// <summary>
        /// Picked at random in Awake and read by LevelDataPanel, so both panels share one palette
        /// for the level.
        /// </summary>
        public Color LevelRNDColor { get; private set; }
        public Color LevelRNDColor2 { get; private set; }
        private Color minColor = ColorHelper.GetHdr(new Color(0.3f, 0.2f, 0.05f, 1), 0.5f);
        private Color maxColor = ColorHelper.GetHdr(new Color(0.5f, 0.3f, 0.1f, 1), 1.5f);
        /// <summary>
        /// Overwritten with curEnegy whenever OnEnegyChange takes its animated branch.
        /// </summary>
        private float lastEnegyAmountForTween = 400;
        /// <summary>
        /// Blends minColor toward maxColor by the last strength passed to OnStrengthSliderUpdate; a
        /// strength of 0.5 gives the midpoint.
        /// </summary>
        private Color targetColor => Color.Lerp(minColor, maxColor, curStrengthCache);
        #endregion
        [InjectUnity] public Slider mStarSlider;
        [InjectUnity] public Button mBackBtn;
        [InjectUnity] public Text mAddComboText;
        [InjectUnity] public Text target1Text;
        [InjectUnity] public Text target2Text;
        [InjectUnity] public Text target3Text;
        [InjectUnity] public Image starImg1;
        [InjectUnity] public Image starImg2;
        [InjectUnity] public Image starImg3;
        public Image starFill;
        public Slider strenthSlider;
        public Image strenthFill;


        private Tween _valuetween;
        private Tween _colorTween;
        private Sequence _scaleSeq;
        private float curStrengthCache;
        /// <summary>
        /// Drives mStarSlider's value; isPlayingTween2 marks it as running so direct value writes
        /// in OnEnegyChange do not fight it.
        /// </summary>
        private Tween _valuetween2;

        private Tween _colorTween2;
        private Sequence _scaleSeq2;
        private bool isPlayingTween2;
        /// <summary>
        /// Index 0 holds the raw target count, and indices 1 to 3 hold the three star thresholds
        /// filled in by OnSetTargetComboCount.
        /// </summary>
        private int[] countArr;
        public override void Dispose()
        {
            Game.DelegateComponent?.UnSubAll(this.InstanceId);
            this.mBackBtn = null;
            this.strenthFill = null;
            this.strenthSlider = null;
            mAddComboText = null;
            mStarSlider = null;
            // Every subscription made in Awake is removed by the single UnSubAll call above.
            this._scaleSeq.Kill();
            this._scaleSeq = null;
            this._valuetween = null;
            this._colorTween = null;
            // _scaleSeq2 is built with auto-kill off, so it must be killed here; its OnKill resets
            // the fill scale.
            this._scaleSeq2.Kill();
            this._scaleSeq2 = null;
            this._valuetween2 = null;
            this._colorTween2 = null;


            base.Dispose();
        }
        /// <summary>
        /// Order matters here: mStarSlider is found first because the combo text, stars and targets
        /// are looked up beneath it. The slider stays hidden until OnSetTargetComboCount lays out
        /// the targets.
        /// </summary>
        private void Awake(EWindowLayer layer)
        {
            this.defaultLayer = layer;
            this.mStarSlider = GameObjectLinqEx.GetComponentFromDescendants<Slider, Transform>(this.mStarSlider, this.Parent.GameObject.transform, "mStarSlider");
            this.mStarSlider.gameObject.SetActive(false);
            this.mBackBtn = GameObjectLinqEx.GetComponentFromDescendants<Button, Transform>(this.mBackBtn, this.Parent.GameObject.transform, "mBackBtn");
            // Searched under the slider's fill rect, so the text has to be a child of the fill.
            this.mAddComboText = GameObjectLinqEx.GetComponentFromDescendants<Text, RectTransform>(this.mAddComboText, this.mStarSlider.fillRect, "mAddComboText");

            starImg1 = GameObjectLinqEx.GetComponentFromDescendants<Image, Transform>(starImg1, mStarSlider.transform, "starImg1");
            starImg2 = GameObjectLinqEx.GetComponentFromDescendants<Image, Transform>(starImg2, mStarSlider.transform, "starImg2");
            starImg3 = GameObjectLinqEx.GetComponentFromDescendants<Image, Transform>(starImg3, mStarSlider.transform, "starImg3");
            target1Text = GameObjectLinqEx.GetComponentFromDescendants<Text, Transform>(target1Text, mStarSlider.transform, "target1Text");
            target2Text = GameObjectLinqEx.GetComponentFromDescendants<Text, Transform>(target2Text, mStarSlider.transform, "target2Text");
            target3Text = GameObjectLinqEx.GetComponentFromDescendants<Text, Transform>(target3Text, mStarSlider.transform, "target3Text");
            this.countArr = new int[4];

            this.starFill = this.mStarSlider.fillRect.GetComponent<Image>();
            // A reusable pulse: it stretches the fill to (1.05, 1.2, 1) over 0.12 s and back over
            // 0.05 s. Auto-kill is off and the sequence starts paused, so Restart plus Play can
            // replay it any number of times.
            this._scaleSeq2 = DOTween.Sequence();
            this._scaleSeq2
                .Append(this.starFill.transform.DOScale(new Vector3(1.05f, 1.2f, 1), 0.12f).SetEase(Ease.InFlash))
                .Append(this.starFill.transform.DOScale(Vector3.one, 0.05f).SetEase(Ease.OutFlash))
                .OnComplete(() =>
                {
                    this.starFill.transform.localScale = Vector3.one;
                })
                .OnKill(() =>
                {
                    this.starFill.transform.localScale = Vector3.one;
                }).SetAutoKill(false);
            this._scaleSeq2.Pause();
            this._colorTween2?.Kill();
            // Subscriptions are made by event name and are all removed in Dispose through this
            // InstanceId.
            Game.DelegateComponent.Sub<PlayerUnitData>(this.InstanceId, OnMaxComboChange, "OnMaxComboChange");
            Game.DelegateComponent.Sub<int>(this.InstanceId, OnSetTargetComboCount, "OnSetTargetComboCount");
            Game.DelegateComponent.SubAcion(this.InstanceId, OnWeaponChange, "OnWeaponChange");


            // Lerp from 0 to 1 leaves v unchanged, so the hue is uniformly random. The first
            // colour uses saturation and value 0.85, raised to HDR intensity 1.5; the second is
            // darker at 0.7 and 0.5 and is not HDR.
            var v = Range(0f, 1f);
            this.LevelRNDColor = ColorHelper.GetHdr(Color.HSVToRGB(Mathf.Lerp(0f, 1f, v), 0.85f, 0.85f), 1.5f);
            var v2 = Range(0f, 1f);

            this.LevelRNDColor2 = Color.HSVToRGB(Mathf.Lerp(0f, 1f, v2), 0.7f, 0.5f);
            this.starFill.material.SetColor("_OutlineColor", this.LevelRNDColor);
            this.starFill.material.SetColor("_Color", this.LevelRNDColor2);
            // The back button is recoloured only when it carries an Image.
            var bg = mBackBtn.GetComponent<Image>();
            if (bg)
            {
                bg.material.SetColor("_OutlineColor", this.LevelRNDColor);
                bg.material.SetColor("_Color", this.LevelRNDColor2);
            }
            mBackBtn.onClick.Add(OnBackBtn);

        }
        public void PlayAddEnergyAnim(int amount)
        {
            // Shows the gain as "+N" on the fill, then fades it out over a second.
            var text = this.mAddComboText;
            // Killing the previous fade first stops two tweens from writing alpha at once. The
            // getter always returns 1, so each call starts fully opaque again.
            this._colorTween?.Kill();
            text.text = $"+{amount}";
            // The fade stops touching the text once the panel's objects are gone.
            this._colorTween = DOTween.To(() => 1f, a =>
            {
                if (text)
                {
                    var color = text.color;
                    color.a = a;
                    text.color = color;
                }
            }, 0f, 1f);
        }
        /// <summary>
        /// Plays a click sound, opens BackPanel on the PopTop layer without awaiting it, and slows
        /// time to 0.3, but only when a UIComponent exists.
        /// </summary>
        private void OnBackBtn()
        {
            Game.Scene.GetComponent<AudioComponent>()?.TryPlay("UI_Normal");
            var comp = Game.Scene.GetComponent<UIComponent>();
            if (comp)
            {
                comp.Create<BackPanel>(EWindowLayer.PopTop).Coroutine();
                Time.timeScale = 0.3f;
            }
        }
        private void OnWeaponChange()
        {
            var curUnit = Game.UnitComponent.GetEntity<PlayerUnitEt>();
            if (curUnit)
            {
            }
        }

        public void OnPointerDown(PointerEventData pData)
        {
            var curUnit = Game.UnitComponent.GetEntity<PlayerUnitEt>();
            if (curUnit)
            {
            }
        }

        public void OnPointerUp(PointerEventData pData)
        {
        }
        /// <summary>
        /// Animates only once the threshold reaches 5. It then tweens the slider to the energy
        /// ratio over 0.17 s, pulses the fill and resets enegyThreshold to 0 on the passed data, so
        /// the next animated update needs the threshold to build up again. Below 5, it writes the
        /// value directly unless a tween is running.
        /// </summary>
        public void OnEnegyChange(PlayerUnitData dt)
        {
            if (dt.enegyThreshold >= 5)
            {
                Game.Scene.GetComponent<AudioComponent>()?.PlayEnegySliderSound(dt.curEnegy / dt.maxEnegy);
                this.lastEnegyAmountForTween = dt.curEnegy;
                this.isPlayingTween2 = true;
                dt.enegyThreshold = 0;
                this._valuetween2?.Kill();
                this._valuetween2 = this.mStarSlider.DOValue(dt.curEnegy / dt.maxEnegy, 0.17f).SetEase(Ease.InFlash).OnKill(() =>
                {
                    this.isPlayingTween2 = false;
                });
                this._scaleSeq2?.Restart();
                this._scaleSeq2?.Play();
            }
            else
            {
                if (!this.isPlayingTween2)
                {
                    this.mStarSlider.value = dt.curEnegy / dt.maxEnegy;
                }
            }

        }
        /// <summary>
        /// Derives three strictly increasing thresholds, with the first at least 1. For 20 they are
        /// floor(2.4)=2, 6 and 12; for 5 they are 0, raised to 1, then 1, raised to 2, then 3. Each
        /// marker is placed at (t/t3 - 0.5)*width, so with width 400 and 20 they land at about
        /// -133, 0 and 200, and the third always sits at +width/2. The markers appear 0.1 s apart,
        /// and the sequence stops if the panel goes away in between.
        /// </summary>
        public async void OnSetTargetComboCount(int count)
        {
            countArr[0] = count;
            countArr[1] = Mathf.FloorToInt(0.12f * count);
            if (countArr[1] <= 0)
            {
                countArr[1] = 1;
            }
            countArr[2] = Mathf.FloorToInt(0.30f * count);
            if (countArr[2] <= countArr[1])
            {
                countArr[2] = countArr[1] + 1 ;
            }
            countArr[3] = Mathf.FloorToInt(0.60f * count);
            if (countArr[3] <= countArr[2])
            {
                countArr[3] = countArr[2] + 1;
            }

            target1Text.text = countArr[1].ToString();
            target2Text.text = countArr[2].ToString();
            target3Text.text = countArr[3].ToString();

            var rectTrans = this.mStarSlider.transform as RectTransform;
            var width = rectTrans.rect.width;
            float pos1 = ((float)countArr[1] / countArr[3] - 0.5f) * width;
            float pos2 = ((float)countArr[2] / countArr[3] - 0.5f) * width;
            float pos3 = ((float)countArr[3] / countArr[3] - 0.5f) * width;
            this.mStarSlider.gameObject.SetActive(true);
            // The parent of each target text is the marker that is moved and shown.
            var target1rect = this.target1Text.gameObject.transform.parent as RectTransform;
            target1rect.anchoredPosition = new Vector2(pos1, 0);
            target1rect.gameObject.SetActive(true);
            await UniTask.Delay(TimeSpan.FromSeconds(0.1f));
            if (!this) return;
            var target2rect = this.target2Text.gameObject.transform.parent as RectTransform;
            target2rect.anchoredPosition = new Vector2(pos2, 0);
            target2rect.gameObject.SetActive(true);
            await UniTask.Delay(TimeSpan.FromSeconds(0.1f));
            if (!this) return;
            var target3rect = this.target3Text.gameObject.transform.parent as RectTransform;
            target3rect.anchoredPosition = new Vector2(pos3, 0);
            target3rect.gameObject.SetActive(true);
        }
        /// <summary>
        /// Combos above the third threshold are ignored, so the slider stays where it is once full.
        /// The slider goes to maxComboCount/t3: with thresholds 2, 6 and 12, a combo of 6 gives 0.5
        /// and matches i=2.
        /// </summary>
        public async void OnMaxComboChange(PlayerUnitData dt)
        {
            if (dt.maxComboCount > countArr[3])
            {
                return;
            }
            Game.Scene.GetComponent<AudioComponent>()?.PlayEnegySliderSound((float)dt.maxComboCount / countArr[3]);
            dt.enegyThreshold = 0;
            if (Game.UnitComponent.GetEntity<PlayerEt>(out var pl))
            {
                this._valuetween2?.Kill();
                // Set only with the tween whose OnKill clears it.
                this.isPlayingTween2 = true;
                this._valuetween2 = this.mStarSlider.DOValue((float)dt.maxComboCount / countArr[3], 0.17f).SetEase(Ease.InFlash).OnKill(() =>
                {
                    this.isPlayingTween2 = false;
                });
                for (int i = 1; i < this.countArr.Length; i++)
                {
                    if (dt.maxComboCount == this.countArr[i])
                    {
                        // Waits out the 0.17 s slider tween before swapping in the star sprites.
                        await UniTask.Delay(TimeSpan.FromSeconds(0.17f));

                        switch (i)
                        {
                            case 1:
                                {
                                    starImg1.sprite = await Game.AAComponent.LoadAsset<Sprite>("mainMenu_Star").ToEtTask();
                                    pl.playerUnitDt.starCount = 1;
                                }
                                break;
                            // Lower stars are set again as well, so skipping past a threshold
                            // still fills every star below it.
                            case 2:
                                {
                                    starImg1.sprite = await Game.AAComponent.LoadAsset<Sprite>("mainMenu_Star").ToEtTask();
                                    starImg2.sprite = await Game.AAComponent.LoadAsset<Sprite>("mainMenu_Star").ToEtTask();
                                    pl.playerUnitDt.starCount = 2;
                                }
                                break;
                            case 3:
                                {
                                    starImg1.sprite = await Game.AAComponent.LoadAsset<Sprite>("mainMenu_Star").ToEtTask();
                                    starImg2.sprite = await Game.AAComponent.LoadAsset<Sprite>("mainMenu_Star").ToEtTask();
                                    starImg3.sprite = await Game.AAComponent.LoadAsset<Sprite>("mainMenu_Star").ToEtTask();
                                    pl.playerUnitDt.starCount = 3;

                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            // The pulse plays on every accepted combo, even without a PlayerEt, and only after any
            // star sprites have loaded.
            this._scaleSeq2?.Restart();
            this._scaleSeq2?.Play();
        }

        /// <summary>
        /// Caches the strength for targetColor and plays a sound only after a change of at least
        /// 0.1 since the last sound, updating the caller's lastStrength through ref: going from 0.3
        /// to 0.38 stays silent, while 0.3 to 0.45 plays.
        /// </summary>
        public void OnStrengthSliderUpdate(ref float curStrength, ref float lastStrength)
        {
            this.curStrengthCache = curStrength;
            if (Mathf.Abs(curStrength - lastStrength) >= 0.1f)
            {
                Game.Scene.GetComponent<AudioComponent>()?.PlayStrengthSliderSound(curStrength);
                lastStrength = curStrength;
            }
            else if (curStrength == 1 && lastStrength != 1)
            {
                Game.Scene.GetComponent<AudioComponent>()?.PlayStrengthSliderSound(curStrength);
                lastStrength = curStrength;
            }
        }

        /// <summary>
        /// No transition on show or close; both return a default task.
        /// </summary>
        public override ETTask OnShowing()
        {
            return default(ETTask);
        }
        public override ETTask OnClosing()
        {
            return default(ETTask);
        }

        #region AD
        /// <summary>
        /// Bridges the ET Awake event, which carries the layer, to PlayerDataPanel's private Awake.
        /// </summary>
        [ObjectSystem]
        private class AwakeSystem : AwakeSystem<PlayerDataPanel, EWindowLayer>
        {
            public override void Awake(PlayerDataPanel self, EWindowLayer layer)
            {
                self.Awake(layer);
            }
        }
        #endregion
    }
}
