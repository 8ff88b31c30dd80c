/*
 * Shows the end-of-level result panel. Awake finds its child widgets by name and fills the win
 * title with the finished level. Update animates the outline and face colors of the info image's
 * material. OnWin or OnLose then reveal the combo text, stars and buttons on a timer. The button
 * handlers remove this panel and drive GameProcessComponent, either restarting play or ending the
 * game toward home, while win and loseLock, shared between the reveal methods and Update, choose
 * between a cycling and a frozen color.
 */
using DG.Tweening;
using ETModel.ExtesionMethod;
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Async;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ETModel
{
    public class EndGamePanel : UIBaseComponent
    {
        [InjectUnity]
        public Button mRetryBtn;

        [InjectUnity]
        public Button mHomeBtn;

        [InjectUnity]
        public Button mNextLevelBtn;

        [InjectUnity]
        public Text mWinText;

        [InjectUnity]
        public Text mLoseText;

        [InjectUnity]
        public Text mHighComboText;

        [InjectUnity]
        public Image mEndGameInfo;

        [InjectUnity]
        public Animator mStarPopAnim;

        /// <summary>
        /// Killed and released in Dispose so a running sequence is not left holding this panel.
        /// </summary>
        public Sequence matTween;

        /// <summary>
        /// True after OnWin, false after OnLose and by default; selects the color branch in Update.
        /// </summary>
        private bool win;

        /// <summary>
        /// When true, Update leaves the material alone; the lose branch sets it after picking one
        /// random color, so a loss shows a fixed color while a win keeps cycling, and OnWin and
        /// OnLose clear it again.
        /// </summary>
        private bool loseLock;

        /// <summary>
        /// Hue position kept in 0..1 and advanced 0.3 per second on a win, so one full hue cycle
        /// takes about 3.3 seconds.
        /// </summary>
        private float counter;

        /// <summary>
        /// Level number shown in the win title, read from levelLast when the panel wakes.
        /// </summary>
        private int levelThis;

        public override void Dispose()
        {
            matTween?.Kill();
            matTween = null;

            mRetryBtn = null;
            mHomeBtn = null;
            mNextLevelBtn = null;
            mWinText = null;
            mLoseText = null;
            mEndGameInfo = null;
            base.Dispose();
        }

        void Awake(EWindowLayer layer)
        {
            this.defaultLayer = layer;

            // Each reference is resolved by child object name under the panel's root, so these
            // names must match the hierarchy of the panel prefab.
            mRetryBtn = mRetryBtn.GetComponentFromDescendants(Parent.GameObject.transform, "mRetryBtn");
            mHomeBtn = mHomeBtn.GetComponentFromDescendants(Parent.GameObject.transform, "mHomeBtn");
            mNextLevelBtn = mNextLevelBtn.GetComponentFromDescendants(Parent.GameObject.transform, "mNextLevelBtn");
            mWinText = mWinText.GetComponentFromDescendants(Parent.GameObject.transform, "mWinText");
            mLoseText = mLoseText.GetComponentFromDescendants(Parent.GameObject.transform, "mLoseText");
            mHighComboText = mHighComboText.GetComponentFromDescendants(Parent.GameObject.transform, "mHighComboText");
            mEndGameInfo = mEndGameInfo.GetComponentFromDescendants(Parent.GameObject.transform, "mEndGameInfo");
            mStarPopAnim = mStarPopAnim.GetComponentFromDescendants(Parent.GameObject.transform, "mStarPopAnim");

            PlayerEt playerEt = Game.UnitComponent.GetEntity<PlayerEt>();

            // Without a player entity the win title keeps whatever text the prefab holds.
            if (playerEt)
            {
                levelThis = playerEt.playerDt.levelLast;

                MyStringMono myMono = mWinText.GetComponent<MyStringMono>();

                // The localized string is used as a format string with levelThis as its only
                // argument.
                myMono.UpdateStringAddListener(localStr =>
                {
                    mWinText.text = string.Format(localStr, levelThis);
                });

                // Runs the listener once now so the title is filled immediately instead of waiting
                // for the next string update.
                myMono.ForceUpdate();
            }
        }

        void Update()
        {
            if (!loseLock)
            {
                // Example: at 60 fps each frame adds 0.005, so after about 3.3 seconds counter
                // reaches 1 and wraps back to 0.
                counter += 0.3f * Time.deltaTime;
                if (counter >= 1)
                {
                    counter = 0;
                }
                counter = Mathf.Clamp(counter, 0, 1);

                Color borderColor = new Color();
                Color faceColor = new Color();

                if (win)
                {
                    // Border hue runs forward and face hue backward over the same counter, so at
                    // counter 0.25 the border hue is 0.25 and the face hue 0.75; the border goes
                    // through GetHdr with 2.5 here against 0.5 on a loss.
                    borderColor = Color.HSVToRGB(Mathf.Lerp(0, 1, counter), 1, 0.75f).GetHdr(2.5f);
                    faceColor = Color.HSVToRGB(Mathf.Lerp(1, 0, counter), 0.6f, 0.25f);
                }
                else
                {
                    //色带
                    counter = UnityEngine.Random.Range(0, 1f);
                    // One random hue is chosen and loseLock is set, so this branch runs once per
                    // OnLose; because win and loseLock both start false, it also runs on the first
                    // frame before either reveal method is called.
                    borderColor = Color.HSVToRGB(Mathf.Lerp(0, 1, counter), 1, 0.75f).GetHdr(0.5f);
                    faceColor = Color.HSVToRGB(Mathf.Lerp(1, 0, counter), 0.6f, 0.25f);
                    loseLock = true;
                }

                // Both colors go to the info image's material under the shader properties
                // _OutlineColor and _Color.
                Material material = mEndGameInfo.material;

                material.SetColor("_OutlineColor", borderColor);
                material.SetColor("_Color", faceColor);
            }
        }

        /// <summary>
        /// Reveals the win results in order, high-combo text, then stars, then the next-level
        /// button and finally the home button, with waits timed on the FixedUpdate loop; each click
        /// listener is added only as its button appears, so neither acts before the reveal reaches
        /// it.
        /// </summary>
        public async ETVoid OnWin()
        {
            win = true;
            loseLock = false;
            PlayerEt playerEt = Game.UnitComponent.GetEntity<PlayerEt>();

            if (playerEt)
            {
                // The fetched localized string is used as a format with maxComboCount as its
                // argument.
                string highComboFormat = await Game.Scene.GetComponent<LocalizationComponent>().ExcelIDGetLocalizedString(12, LocalEditorHelperType.RuntimeString);

                PlayerUnitEt playerUnitEt = Game.UnitComponent.GetEntity<PlayerUnitEt>();

                int maxCombo = playerEt.playerUnitDt.maxComboCount;
                mHighComboText.text = string.Format(highComboFormat, maxCombo);
                mHighComboText.GetComponent<Animator>()?.Play("Show");
                await UniTask.Delay(TimeSpan.FromSeconds(0.33f), delayTiming: PlayerLoopTiming.FixedUpdate);

                int starCount = playerEt.playerUnitDt.starCount;
                mStarPopAnim.gameObject.SetActive(true);
                // The animator state is chosen by star count, so starCount 3 plays StarGroup_3 and
                // a state must exist for every count that can occur.
                mStarPopAnim.Play($"StarGroup_{starCount}");
                await UniTask.Delay(TimeSpan.FromSeconds(1.5f), delayTiming: PlayerLoopTiming.FixedUpdate);

                mNextLevelBtn.GetComponent<Animator>()?.Play("Show");
                mNextLevelBtn.onClick.AddListener(OnNextOrRetry);
                await UniTask.Delay(TimeSpan.FromSeconds(0.33f), delayTiming: PlayerLoopTiming.FixedUpdate);
                mHomeBtn.GetComponent<Animator>()?.Play("Show");
                mHomeBtn.onClick.AddListener(OnHome);
            }
        }

        /// <summary>
        /// Same reveal as OnWin without the stars and with the retry button in place of next-level;
        /// setting win false and clearing loseLock makes Update pick one new random color.
        /// </summary>
        public async ETVoid OnLose()
        {
            win = false;
            loseLock = false;
            PlayerEt playerEt = Game.UnitComponent.GetEntity<PlayerEt>();

            if (playerEt)
            {
                string highComboFormat = await Game.Scene.GetComponent<LocalizationComponent>().ExcelIDGetLocalizedString(12, LocalEditorHelperType.RuntimeString);

                PlayerUnitEt playerUnitEt = Game.UnitComponent.GetEntity<PlayerUnitEt>();

                int maxCombo = playerEt.playerUnitDt.maxComboCount;

                mHighComboText.text = string.Format(highComboFormat, maxCombo);

                mHighComboText.GetComponent<Animator>()?.Play("Show");
                await UniTask.Delay(TimeSpan.FromSeconds(0.33f), delayTiming: PlayerLoopTiming.FixedUpdate);
                mRetryBtn.GetComponent<Animator>()?.Play("Show");
                mRetryBtn.onClick.AddListener(OnNextOrRetry);
                await UniTask.Delay(TimeSpan.FromSeconds(0.33f), delayTiming: PlayerLoopTiming.FixedUpdate);
                mHomeBtn.GetComponent<Animator>()?.Play("Show");
                mHomeBtn.onClick.AddListener(OnHome);
            }
        }

        /// <summary>
        /// Shared by the next-level and retry buttons: it removes the panel, ends the current game
        /// with false and starts a game again, with two-frame waits on the FixedUpdate loop between
        /// removal, GameEnd and StartGame.
        /// </summary>
        private async void OnNextOrRetry()
        {
            Game.Scene.GetComponent<AudioComponent>()?.TryPlay("UI_Normal", true);
            await Game.Scene.GetComponent<UIComponent>().Remove<EndGamePanel>();
            await UniTask.DelayFrame(2, PlayerLoopTiming.FixedUpdate);
            Log.DebugRed("End");
            await Game.Scene.GetComponent<GameProcessComponent>().GameEnd(false);
            await UniTask.DelayFrame(2, PlayerLoopTiming.FixedUpdate);
            Log.DebugRed("Start");
            await Game.Scene.GetComponent<GameProcessComponent>().StartGame();
        }

        /// <summary>
        /// Like OnNextOrRetry but passes true to GameEnd and starts no new game.
        /// </summary>
        private async void OnHome()
        {
            Game.Scene.GetComponent<AudioComponent>()?.TryPlay("UI_Normal", true);
            await Game.Scene.GetComponent<UIComponent>().Remove<EndGamePanel>();
            await UniTask.DelayFrame(2, PlayerLoopTiming.FixedUpdate);
            await Game.Scene.GetComponent<GameProcessComponent>().GameEnd(true);
        }

        /// <summary>
        /// Showing and closing need no extra work for this panel.
        /// </summary>
        public override ETTask OnShowing()
        {
            return ETTask.CompletedTask;
        }

        public override ETTask OnClosing()
        {
            return ETTask.CompletedTask;
        }

        [ObjectSystem]
        private class AwakeSys : AwakeSystem<EndGamePanel, EWindowLayer>
        {
            /// <summary>
            /// Forwards the layer given when the panel is created to the private Awake.
            /// </summary>
            public override void Awake(EndGamePanel self, EWindowLayer layer)
            {
                self.Awake(layer);
            }
        }

        [ObjectSystem]
        private class UpdateSys : UpdateSystem<EndGamePanel>
        {
            /// <summary>
            /// Called each frame so the material colors keep animating.
            /// </summary>
            public override void Update(EndGamePanel self)
            {
                self.Update();
            }
        }
    }
}
