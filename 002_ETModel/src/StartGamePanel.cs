/*
 * Builds the start screen: on creation it finds its child widgets, loads a title object
 * asynchronously, shows the current level, the total travel distance and the star rating, and
 * wires the level buttons and a tap area. The minus and plus buttons move the player's levelThis
 * within 1..levelHighest. Each change refreshes the level text, the star animation and the button
 * fading together. A tap plays a sound, fades in the foreground on the first session, then asks
 * GameProcessComponent to start the game. RemoveSelf closes the panel, and the static isFirstClick
 * ties its first, delayed fade-out to OnClick.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using ETModel.ExtesionMethod;
using UniRx;
using UniRx.Async;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Localization.Components;
using UnityEngine.UI;
using Component = UnityEngine.Component;
using Random = UnityEngine.Random;

namespace ETModel
{
    public class StartGamePanel : UIBaseComponent
    {
		[ObjectSystem]
		private class AwakeSystem : ETModel.AwakeSystem<StartGamePanel, EWindowLayer>
		{
			public override void Awake(StartGamePanel self, EWindowLayer layer)
			{
				self.Awake(layer);
			}
		}

        [InjectUnity]
		public Text levelText;
        [InjectUnity]
        public Text travelDistanceText;
		[InjectUnity]
		public Image mTapArea;
		[InjectUnity]
		public Image mLevelPlus;
		[InjectUnity]
		public Image mLevelMinus;
		[InjectUnity]
		public Image mFG;
		[InjectUnity]
		public Animator starPopAnim;
		
		public Transform titleGo;
        
		/// <summary>
		/// Static, so every StartGamePanel shares it and it outlives panel removal; it stays true
		/// until RemoveSelf first runs.
		/// </summary>
		public static bool isFirstClick = true;

		/// <summary>
		/// Destroys the title object if its load has already finished; a load that finishes later
		/// is destroyed by the callback below.
		/// </summary>
		public override void Dispose()
		{
			mTapArea = null;
			levelText = null;
            travelDistanceText = null;
            if (titleGo)
            {
	            Game.Destroy(titleGo.gameObject);
            }
            titleGo = null;
			base.Dispose();
		}
		private void Awake(EWindowLayer layer)
		{
			defaultLayer = layer;
			// Each lookup searches the descendants of the parent UI's GameObject by object name,
			// so the hierarchy names must match these strings.
			levelText = levelText.GetComponentFromDescendants<Text, Transform>(Parent.GameObject.transform, "levelText");
            travelDistanceText = travelDistanceText.GetComponentFromDescendants<Text, Transform>(Parent.GameObject.transform, "travelDistanceText");
 
            mTapArea = mTapArea.GetComponentFromDescendants<Image, Transform>(Parent.GameObject.transform, "mTapArea");
            
            mLevelPlus = mLevelPlus.GetComponentFromDescendants<Image, Transform>(Parent.GameObject.transform, "mLevelPlus");
            
            mLevelMinus = mLevelMinus.GetComponentFromDescendants<Image, Transform>(Parent.GameObject.transform, "mLevelMinus");
            
            starPopAnim = starPopAnim.GetComponentFromDescendants<Animator, Transform>(Parent.GameObject.transform, "starPopAnim");
           
            mFG = mFG.GetComponentFromDescendants<Image, Transform>(Parent.GameObject.transform, "mFG");
            // The foreground stays disabled until a tap or RemoveSelf fades it.
            mFG.enabled = false;
            starPopAnim.GetComponent<Utilities_StarPopAnimEvent>().Mute = true;
            
            //TitleGo
            int rndSelect = 2;
            // The addressable name is built from rndSelect, and the object is placed at a fixed
            // world position.
            Game.AAComponent.Instantiate($"TitleGo{rndSelect}", new Vector3(-1,23, 399),
	            Quaternion.identity).Completed += x =>
            {
	            if (x.Result)
	            {
		            titleGo = x.Result.transform;
		            // A panel disposed before the load completed destroys the title here.
		            if (IsDisposed)
		            {
			            Game.Destroy(x.Result);
		            }
	            }
            };

            //点击区域
            Observable.Timer(TimeSpan.FromSeconds(1.5f)).Subscribe(__ =>
            {
	            mTapArea.gameObject
		            .AddComponent<ObservablePointerClickTrigger>()
		            .OnPointerClickAsObservable()
		            .Subscribe(___ =>
		            {
			            OnClick();
		            })
		            .AddTo(GameObject);
            }).AddTo(GameObject);

            //关卡
            {
	            // Without a player entity, no level data is shown and the level buttons get no
	            // handlers.
	            PlayerEt pl = Game.UnitComponent.GetEntity<PlayerEt>();
	            if (pl)
	            {
		            //来自外界的赋值
		            MyStringMono levelTextMonoString = levelText.GetComponent<MyStringMono>();
		            // The string component supplies a format string whose placeholder is filled
		            // with levelThis; ForceUpdate applies it at once and again after each level
		            // change. Without the component, the text is left as it is.
		            levelTextMonoString?.UpdateStringAddListener((str) =>
		            {
						levelText.text = string.Format(str, pl.playerDt.levelThis);
		            });
		            levelTextMonoString?.ForceUpdate();


                    travelDistanceText.text = MathfHelper.KMFormart2Vriant(pl.playerDt.totalTravelDis) + "m";

		            // Alpha 0.2 marks a button that cannot be used and 1 one that can; at
		            // levelThis 3 and levelHighest 3, only plus fades, and pressing minus gives 2
		            // and restores plus.
		            if (pl.playerDt.levelThis == 1)
		            {
			            mLevelMinus.DOFade(0.2f, 1f);
		            }

		            if (pl.playerDt.levelThis == pl.playerDt.levelHighest)
		            {
			            mLevelPlus.DOFade(0.2f, 1f);
		            }

		            // The saved star count for the level picks the animator state, e.g. 2 plays
		            // StarGroup_2; level changes repeat this only if a save component was found
		            // here.
		            if (Game.Scene.GetComponent<LocalSaveComponent>(out LocalSaveComponent saver))
		            {
			            int starCount = saver.LoadInt($"sCount_{pl.playerDt.levelThis}");
			            starPopAnim.Play($"StarGroup_{starCount}");
		            }
		            
		            
		            
		            mLevelMinus.gameObject
			            .AddComponent<ObservablePointerClickTrigger>()
			            .OnPointerClickAsObservable()
			            .Subscribe(__ =>
			            {
				            // At level 1 the click does nothing, not even the sound.
				            if (pl.playerDt.levelThis > 1)
				            {
					            //更换关卡效果
					            pl.playerDt.levelThis--;

					            if (pl.playerDt.levelThis == 1)
					            {
						            mLevelMinus.DOFade(0.2f, 1f);
					            }
					            
					            if (pl.playerDt.levelThis != pl.playerDt.levelHighest)
					            {
						            mLevelPlus.DOFade(1f, 1f);
					            }

					            levelTextMonoString?.ForceUpdate();

					            if (saver)
					            {
						            int starCount = saver.LoadInt($"sCount_{pl.playerDt.levelThis}");
						            starPopAnim.Play($"StarGroup_{starCount}");
					            }
					            
					            
					            //点击效果
					            if (Game.Scene.GetComponent<AudioComponent>(out AudioComponent audio))
					            {
						            audio.TryPlay("UI_Normal");
					            }
				            }
			            }).AddTo(GameObject);

		            mLevelPlus.gameObject
			            .AddComponent<ObservablePointerClickTrigger>()
			            .OnPointerClickAsObservable()
			            .Subscribe(__ =>
			            {
				            // At levelHighest the click does nothing.
				            if (pl.playerDt.levelThis < pl.playerDt.levelHighest)
				            {
					            pl.playerDt.levelThis++;
					            
					            if (pl.playerDt.levelThis != 1)
					            {
						            mLevelMinus.DOFade(1f, 1f);
					            }

					            if (pl.playerDt.levelThis == pl.playerDt.levelHighest)
					            {
						            mLevelPlus.DOFade(0.2f, 1f);
					            }

					            levelTextMonoString?.ForceUpdate();
					            
					            
					            if (saver)
					            {
						            int starCount = saver.LoadInt($"sCount_{pl.playerDt.levelThis}");
						            starPopAnim.Play($"StarGroup_{starCount}");
					            }
					            
					            //点击效果
					            if (Game.Scene.GetComponent<AudioComponent>(out AudioComponent audio))
					            {
						            audio.TryPlay("UI_Normal");
					            }
				            }
			            }).AddTo(GameObject);
	            }
            }
		}

		//点击区域点击
		async void OnClick()
		{
			Game.Scene.GetComponent<AudioComponent>()?.TryPlay("UI_Normal");
			// Only before the first RemoveSelf does the foreground fade to opaque, with the start
			// delayed for the 0.35 second fade.
			if (isFirstClick)
			{
				mFG.enabled = true;
				mFG.DOFade(1f, 0.35f);
				await UniTask.Delay(TimeSpan.FromSeconds(0.35f));
			}
			//开启游戏
			Game.Scene.GetComponent<GameProcessComponent>().StartGame();
		}

		public void RemoveSelf()
		{
			// The first removal clears the flag, then after 0.7 seconds fades the foreground out
			// and removes the panel; later removals happen at once.
			if (isFirstClick)
			{
				isFirstClick = false;
				
				Observable.Timer(TimeSpan.FromSeconds(0.7f)).Subscribe(__ =>
				{
					mFG.enabled = true;
					mFG.DOFade(0f, 0.35f);
					Game.UIComponent.Remove<StartGamePanel>();
				});
				return;
			}
			
			Game.UIComponent.Remove<StartGamePanel>();
		}

		public override ETTask OnShowing()
		{
			return default(ETTask);
		}

		public override ETTask OnClosing()
		{
			return default(ETTask);
		}
	}
}
