/*
 * Boot object for the model layer. Awake sets the frame-rate target, instantiates the editor
 * helper, starts a frame counter and arms a fallback timer. If startup does not cancel that timer
 * within 210 frames, the Crash_Explain scene loads. StartAsync adds the scene components in a
 * fixed order: asset loading, configuration, game process, units and camera, saves, player, UI,
 * props, audio and localization. It then picks a language, goes to the main menu and cancels the
 * fallback. The Unity loop callbacks pump the single-thread synchronization context, the hotfix
 * hooks and the EventSystem every frame, and OnApplicationQuit logs level stats before closing
 * Game.
 */
using System;
using System.Collections;
using System.Threading;
using UniRx;
using UnityEngine;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.SceneManagement;

namespace ETModel
{
    public class Init : MonoBehaviour
    {
        [SerializeField] LocalEditorHelper localHelper;

        /// <summary>
        /// Handle to the fallback timer; StartAsync disposes it only as its last step, so any
        /// exception or stall before that lets Crash_Explain load.
        /// </summary>
        IDisposable crashExplain;

        GUIStyle style;

        private void Awake()
        {
            style = new GUIStyle();
            style.fontSize = 60;
            style.normal.textColor = new Color(0, 2, 4);
            // Counts frames, not seconds: at the 90 fps target set below, 210 frames is about 2.3
            // s, and longer when frames run slower.
            crashExplain = Observable.TimerFrame(210).Subscribe (_=>{
                SceneManager.LoadScene("Crash_Explain");
            }).AddTo(this);
            Application.targetFrameRate = 90;
            Instantiate(localHelper, transform);
            StartCoroutine(UpdateCounter());
        }

        int languageIndex = 0;

        void Start()
        {
            // Once this flag is set, any Scene_Prefab that starts later destroys itself instead of
            // loading BootStrap again.
            Scene_Prefab.IsLoaded = true;
            StartAsync().Coroutine();
        }

        private async ETTask HotFixInit()
        {
            await Game.Hotfix.LoadHotfixAssembly();
        }

        private async ETVoid StartAsync()
        {
            // Await continuations are posted to this context, and Update drains it each frame, so
            // they resume on the main thread.
            SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);

            // Keeps this object and its Update, LateUpdate and FixedUpdate pumps alive across the
            // scene loads that follow, such as the main menu.
            DontDestroyOnLoad(gameObject);

            // The model assembly is registered first, so that attribute-marked systems are known
            // before any component below is added.
            Game.EventSystem.Add(DLLType.Model, typeof (Init).Assembly);

            AAComponent aaComponent = Game.Scene.AddComponent<AAComponent>();
            Game.AAComponent = aaComponent;
            // AAComponent is initialised before everything else because later steps, such as
            // instantiating MainCamera, load assets through it.
            await aaComponent.Initialize().ToEtTask();

            Game.Scene.AddComponent<TimerComponent>();

            Game.DelegateComponent = Game.Scene.AddComponent<DelegateComponent>();

            Game.Scene.AddComponent<GlobalConfigComponent>();
            await Game.Scene.AddComponent<ConfigComponent>().Load();
            Game.Scene.AddComponent<FaceBookComponent>();

            GameProcessComponent gameProcessComponent = Game.Scene.AddComponent<GameProcessComponent>();
            await gameProcessComponent.LoadSceneMap();

            UnitComponent unitComponent = Game.Scene.AddComponent<UnitComponent>();
            Game.UnitComponent = unitComponent;

            GameObject targetGameObject = new GameObject("TargetFollowEt");
            // The follow target gets an empty GameObject; its transform is passed to the camera
            // entity below, so the target must be created first.
            TargetFollowEt targetFollowEt = ComponentFactory.CreateWithParent<TargetFollowEt, GameObject, Transform>(unitComponent, targetGameObject, null);
            unitComponent.AddEntity(targetFollowEt);

            GameObject goCamera = await aaComponent.Instantiate("MainCamera").ToEtTask();
            MainCameraEt cameraEt = ComponentFactory.CreateWithParent<MainCameraEt, GameObject, Transform>(unitComponent, goCamera, targetGameObject.transform);
            unitComponent.AddEntity(cameraEt);


            CameraBoundEt cameraBoundEt = ComponentFactory.CreateWithParent<CameraBoundEt>(unitComponent);
            unitComponent.AddEntity(cameraBoundEt);

            Game.SaveComponent = Game.Scene.AddComponent<LocalSaveComponent>();
            Game.Scene.AddComponent<CooldownCounterComponent>();

            PlayerEt playerEt = ComponentFactory.CreateWithParent<PlayerEt>(unitComponent);
            unitComponent.AddEntity(playerEt);

            // UIComponent is given the instantiated camera, so it can only be added after cameraEt
            // exists.
            Game.UIComponent = Game.Scene.AddComponent<UIComponent, Camera>(cameraEt.camera);

            Game.Scene.AddComponent<PropComponent>();
            Game.Scene.AddComponent<PropMatPresetComponent>();

            Game.Scene.AddComponent<AudioComponent>();
            // SetLanguage runs only after the localization component's initialization operation
            // has completed.
            await Game.Scene.AddComponent<LocalizationComponent>().InitializationOperation.ToUniTask();

            this.SetLanguage();

            await gameProcessComponent.GotoMainMenu();

            Log.WarningYellow("Model Init Completed");
            // These two lines run only if every await above completed, which is what stops the
            // Crash_Explain fallback.
            Game.isInited = true;
            crashExplain?.Dispose();
        }

        void SetLanguage()
        {
            LocalizationComponent loc = Game.Scene.GetComponent<LocalizationComponent>();
            if (loc)
            {
                var systemLanguage = Application.systemLanguage;

                // Any of the three Chinese system languages maps to "zh-CN"; every other language
                // falls back to "en".
                switch (systemLanguage)
                {
                    // 简体中文
                    case SystemLanguage.ChineseSimplified:
                    case SystemLanguage.Chinese:
                    case SystemLanguage.ChineseTraditional:
                        loc.ChangeLanguage("zh-CN");
                        break;

                    default:
                        loc.ChangeLanguage("en");
                        break;
                }
            }
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Y))
            {
                // Y cycles the index 0, 1, 0: from 1, adding 1 gives 2, which is above 1, so it
                // wraps to 0.
                languageIndex += 1;

                if (languageIndex > 1)
                {
                    languageIndex = 0;
                }

                LocalizationComponent loc = Game.Scene.GetComponent<LocalizationComponent>();
                // Startup adds the component late; a press before that changes nothing.
                if (loc)
                {
                    loc.ChangeLanguage(languageIndex);
                }
            }

            // Per-frame order: pending continuations first, then the hotfix Update hook, then the
            // EventSystem.
            OneThreadSynchronizationContext.Instance.Update();

            Game.Hotfix.Update?.Invoke();
            Game.EventSystem.Update();
        }

        private void LateUpdate()
        {
            Game.Hotfix.LateUpdate?.Invoke();
            Game.EventSystem.LateUpdate();
        }

        private void FixedUpdate()
        {
            Game.EventSystem.FixedUpdate();
        }

        private void OnApplicationQuit()
        {
            if (Game.Scene.GetComponent<GameProcessComponent>(out GameProcessComponent gameProcessComponent))
            {
                if (gameProcessComponent.gameProcess == EGameProcess.Game)
                {
                    if (Game.UnitComponent.GetEntity<PlayerEt>(out PlayerEt playerEt))
                    {
                        // Only during a level: quitting within 6 s of the level start (real time)
                        // logs the early-quit reason, otherwise the plain quit reason.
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
            }

            // The quit notifications run before Game.Close, so listeners of OnAppQuit and the
            // hotfix quit hook still see live components.
            Game.DelegateComponent.FireAction("OnAppQuit", 0);

            Game.Hotfix.OnApplicationQuit?.Invoke();
            Game.Close();
        }

        /// <summary>
        /// Once per second this records how much real time and how many frames passed, for example
        /// 90 frames over 1.0 s.
        /// </summary>
        IEnumerator UpdateCounter()
        {
            var waitForDelay = new WaitForSeconds(1);
            while (true)
            {
                var lastFrameCount = Time.frameCount;
                var lastTime = Time.realtimeSinceStartup;

                yield return waitForDelay;

                timeDelta = Time.realtimeSinceStartup - lastTime;
                frameDelta = Time.frameCount - lastFrameCount;
            }
        }

        private float timeDelta;
        private float frameDelta;
    }
}
