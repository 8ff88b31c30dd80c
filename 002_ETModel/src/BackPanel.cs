/*
 * Pause-style panel that closes the game menu in one of three ways: back to home, restart the
 * level, or resume. Awake resolves the buttons and images by child name under the parent entity's
 * GameObject and binds each button, plus the background, to a handler. Home and Restart first log
 * level stats when FaceBookComponent and the player entity exist. All three handlers reset
 * Time.timeScale to 1, play the UI click sound and remove the panel before anything else. Home
 * then ends the game with GameEnd(true); Restart ends it with GameEnd(false) and starts a new one.
 */
using DG.Tweening;
using ETModel.ExtesionMethod;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UniRx.Async;
using Sirenix.OdinInspector;

namespace ETModel
{
    public class BackPanel : UIBaseComponent
    {
        [InjectUnity]
        public Button mHomeBtn;

        [InjectUnity]
        public Button mReStartBtn;

        [InjectUnity]
        public Button mResumeBtn;

        [InjectUnity]
        public Image mBg;

        [InjectUnity]
        public Image mGroupBg;

        public override void Dispose()
        {
            mHomeBtn = null;
            mReStartBtn = null;
            mResumeBtn = null;
            base.Dispose();
        }

        /// <summary>
        /// Forwards the EWindowLayer given when the component is created to the private Awake,
        /// which stores it as defaultLayer.
        /// </summary>
        [ObjectSystem]
        private class AwakeSystem : AwakeSystem<BackPanel, EWindowLayer>
        {
            public override void Awake(BackPanel self, EWindowLayer layer)
            {
                self.Awake(layer);
            }
        }

        private void Awake(EWindowLayer layer)
        {
            defaultLayer = layer;

            // Each lookup searches the parent's transform tree for a child whose name equals the
            // string, so the prefab's child names must match these literals exactly.
            mHomeBtn = mHomeBtn.GetComponentFromDescendants<Button, Transform>(Parent.GameObject.transform, "mHomeBtn");
            mReStartBtn = mReStartBtn.GetComponentFromDescendants<Button, Transform>(Parent.GameObject.transform, "mReStartBtn");
            mResumeBtn = mResumeBtn.GetComponentFromDescendants<Button, Transform>(Parent.GameObject.transform, "mResumeBtn");
            mBg = mBg.GetComponentFromDescendants<Image, Transform>(Parent.GameObject.transform, "mBg");
            mGroupBg = mGroupBg.GetComponentFromDescendants<Image, Transform>(Parent.GameObject.transform, "mGroupBg");

            ActionHelper.Add(mHomeBtn.onClick, OnHome);
            ActionHelper.Add(mReStartBtn.onClick, OnReStart);
            ActionHelper.Add(mResumeBtn.onClick, OnResume);

            // A click on the background counts as Resume; AddTo ties the subscription to
            // GameObject, so it is disposed when that object is destroyed.
            mBg.gameObject.AddComponent<ObservablePointerClickTrigger>().OnPointerClickAsObservable().Subscribe(eventData =>
            {
                OnResume();
            }).AddTo(GameObject);

            // The group background's outline colour copies LevelRNDColor from PlayerDataPanel; if
            // either that panel or mGroupBg is missing, the material keeps its own colour.
            PlayerDataPanel playerDataPanel = Game.UIComponent.Get<PlayerDataPanel>().GetComponent<PlayerDataPanel>();

            if (playerDataPanel)
            {
                if (mGroupBg)
                {
                    mGroupBg.material.SetColor("_OutlineColor", playerDataPanel.LevelRNDColor);
                }
            }
        }

        private async void OnHome()
        {
            // Stats are logged only when FaceBookComponent and the player entity both exist, with
            // the same 6 s threshold used on application quit.
            if(Game.Scene.GetComponent<FaceBookComponent>(out FaceBookComponent faceBookComponent))
            {
                if (Game.UnitComponent.GetEntity<PlayerEt>(out PlayerEt playerEt))
                {
                    if (Time.realtimeSinceStartup - playerEt.thislevelEventStats.timeStart < 6)
                    {
                        playerEt.LogLevelStatsEvent(EGameEnd.小于六秒退出);
                    }
                    else
                    {
                        playerEt.LogLevelStatsEvent(EGameEnd.退出);
                    }
                }
            }

            // Time scale is set back to 1 before the panel is removed, so whatever runs next does
            // so in normal time.
            Time.timeScale = 1;
            Game.Scene.GetComponent<AudioComponent>()?.TryPlay("UI_Normal");
            // Awaiting the removal and then one frame means the panel is already gone when
            // GameEnd(true) starts the return to home.
            await Game.Scene.GetComponent<UIComponent>().Remove<BackPanel>();
            await UniTask.DelayFrame(1);
            Game.Scene.GetComponent<GameProcessComponent>().GameEnd(true);
        }

        /// <summary>
        /// Restart is a full end-then-start cycle: GameEnd(false) is awaited, and two-frame gaps
        /// come before and after it, so teardown finishes before StartGame runs.
        /// </summary>
        private async void OnReStart()
        {
            if (Game.Scene.GetComponent<FaceBookComponent>(out FaceBookComponent faceBookComponent))
            {
                if (Game.UnitComponent.GetEntity<PlayerEt>(out PlayerEt playerEt))
                {
                    if (Time.realtimeSinceStartup - playerEt.thislevelEventStats.timeStart < 6)
                    {
                        playerEt.LogLevelStatsEvent(EGameEnd.小于六秒退出);
                    }
                    else
                    {
                        playerEt.LogLevelStatsEvent(EGameEnd.退出);
                    }
                }
            }
            
            Time.timeScale = 1;
            Game.Scene.GetComponent<AudioComponent>()?.TryPlay("UI_Normal");
            await Game.Scene.GetComponent<UIComponent>().Remove<BackPanel>();
            await UniTask.DelayFrame(2);
            
            Log.DebugRed("End");
            await Game.Scene.GetComponent<GameProcessComponent>().GameEnd(false);
            await UniTask.DelayFrame(2);
            Log.DebugRed("Start");
            await Game.Scene.GetComponent<GameProcessComponent>().StartGame();
        }

        private void OnResume()
        {
            Time.timeScale = 1;
            Game.Scene.GetComponent<AudioComponent>()?.TryPlay("UI_Normal");
            // Unlike Home and Restart, Resume starts the removal with Coroutine() and does not
            // wait for it.
            Game.Scene.GetComponent<UIComponent>().Remove<BackPanel>().Coroutine();
        }

        /// <summary>
        /// Both transition hooks return default(ETTask), so the panel has no showing or closing
        /// step of its own.
        /// </summary>
        public override ETTask OnClosing()
        {
            return default(ETTask);
        }

        public override ETTask OnShowing()
        {
            return default(ETTask);
        }
    }
}
