/*
 * Keeps the UI windows and the canvas layers they sit on. When the component is created with a
 * camera, AwakeSys calls Awake, which finds the UI root and builds one camera-space canvas per
 * window layer, keyed by layer number in layersDict. Create instantiates a window prefab once per
 * type name, caches it in uiDict, puts it under the wanted layer canvas and shows it. Show, Close,
 * Remove and Get look windows up by that same name, so a window must have gone through Create
 * before they can find it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ETModel
{
    public class UIComponent : EtComponent
    {
        public Camera cam;

        public GameObject Root;

        public Dictionary<int, GameObject> layersDict = new Dictionary<int, GameObject>();

        public Dictionary<string, UI> uiDict = new Dictionary<string, UI>();

        private void Awake(Camera mainCam)
        {
            cam = mainCam;

            // If no object exists at this path, Root is null and the next call throws.
            Root = GameObject.Find("Global/UI/");
            InstantiateUi(Root.transform);
            Load();
        }


        public void Load()
        {
        }

        private void InstantiateUi(Transform parent)
        {
            //生成新节点放到该节点下
            //固定这些层级，UI制作方就可以制作各自的界面prefab
            EWindowLayer[] layers = new EWindowLayer[]
                {EWindowLayer.Hiden, EWindowLayer.Low, EWindowLayer.Default, EWindowLayer.Pop, EWindowLayer.Top, EWindowLayer.PopTop};
            // The sort order is i*10-10: Hiden -10, Low 0, Default 10, Pop 20, Top 30, PopTop 40,
            // leaving gaps of ten for windows in between.
            for (int i = 0; i < layers.Length; i++)
            {
                GameObject layer = new GameObject();
                // Add throws on a duplicate key, so the layers can be built only once per
                // component.
                layersDict.Add((int) layers[i], layer);
                Canvas canvas = layer.AddComponent<Canvas>();
                canvas.renderMode = RenderMode.ScreenSpaceCamera; //渲染模式：屏幕空间-摄像机
                canvas.worldCamera = cam;

                canvas.sortingOrder = (i * 10 - 10);

                // Pop, PopTop and Top get their own sorting layers; Hiden, Low and Default all
                // share the Default sorting layer and differ only by order.
                switch (layers[i])
                {
                    case EWindowLayer.Pop:
                        canvas.sortingLayerName = "Pop";
                        break;
                    case EWindowLayer.PopTop:
                        canvas.sortingLayerName = "PopTop";
                        break;
                    case EWindowLayer.Top:
                        canvas.sortingLayerName = "Top";
                        break;
                    default:
                        canvas.sortingLayerName = "Default";
                        break;
                }


                CanvasScaler canvasScaler = layer.AddComponent<CanvasScaler>();
                canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                // Scaling matches height only (matchWidthOrHeight 1) against a 1920x1080
                // reference, so a window's height follows the screen height at any aspect ratio.
                canvasScaler.referenceResolution =
                    new Vector2(1920f, 1080f);
                canvasScaler.matchWidthOrHeight = 1;

                layer.AddComponent<GraphicRaycaster>();
                layer.name = layers[i].ToString();
                layer.transform.SetParent(parent);
                layer.transform.localPosition = Vector3.zero;

                switch (layers[i])
                {
                    // The Hidden canvas sits on the Hidden object layer with its raycaster off, so
                    // a window parked there takes no clicks.
                    case EWindowLayer.Hiden:

                        layer.layer = LayerNames.GetLayerInt("Hidden");
                        layer.GetComponent<GraphicRaycaster>().enabled = false;
                        break;
                    default:
                        layer.layer = LayerNames.GetLayerInt("UI");
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the cached window for uiType if it exists, or else instantiates the prefab under
        /// key, wraps it in a UI and adds K set to layer. Either way the window is moved to layer
        /// and shown. The name defaults to K's name and the key to "UI_" plus it; for a
        /// UIBaseComponent named Shop (example name) that gives the key "UI_Shop". Any failure is
        /// rethrown with uiType in the message.
        /// </summary>
        public async ETTask<UI> Create<K>(EWindowLayer layer, string key = null, string uiType = null)
            where K : UIBaseComponent, new()
        {
            try
            {
                uiType = uiType ?? typeof(K).Name ?? "";
                key = key ?? "UI_" + typeof(K).Name;
                UI ui;
                // A cached window is reused as it is: the prefab is not loaded again and
                // defaultLayer keeps the value from its first Create.
                if (uiDict.ContainsKey(uiType))
                {
                    ui = uiDict[uiType];
                }
                else
                {
                    var bundleGameObject = await Game.AAComponent.InstantiateDontDestroy(key ?? "").ToEtTask();
                    ui = ComponentFactory.Create<UI, string, GameObject>(uiType, bundleGameObject);
                    var window = ui.AddUiComponent<K, EWindowLayer>(layer);
                    window.defaultLayer = layer;
                    uiDict.Add(uiType, ui);
                }

                SetViewParent(ui, layer);

                await ui.UiComponent.Show();
                return ui;
            }
            catch (Exception e)
            {
                throw new Exception($"{uiType} UI 错误: {e}");
            }
        }

        /// <summary>
        /// Uses K's type name as the key, so a window made with a custom uiType has to be closed
        /// through the string overload.
        /// </summary>
        public async ETTask Close<K>(bool isToRemove = false)
        {
            var uiType = typeof(K).Name;

            await Close(uiType, isToRemove);
        }

        public async ETTask Close(string uiType, bool isToRemove = false)
        {
            // An unknown name does nothing: no error and no log.
            if (uiDict.TryGetValue(uiType, out var ui))
            {
                await ui.UiComponent.Close(isToRemove);
            }
        }

        public async ETTask Show<K>()
        {
            var uiType = typeof(K).Name;
            await Show(uiType);
        }

        /// <summary>
        /// Shows a registered window and returns it; for an unknown name it logs an error and
        /// returns null instead of throwing.
        /// </summary>
        public async ETTask<UI> Show(string uiType)
        {
            if (uiDict.TryGetValue(uiType, out var ui))
            {
                await ui.UiComponent.Show();
                return ui;
            }

            Log.Error("SHow() : 不存在UI " + uiType);
            return null;
        }

        public void SetViewParent(UI ui, EWindowLayer layer)
        {
            // worldPositionStays false keeps the window's local layout under the new canvas. The
            // lookup throws if layer is not one of the six built layers.
            ui.GameObject.GetComponent<RectTransform>().SetParent(layersDict[(int) layer].transform, false);
            ui.UiComponent.currentLayer = layer;
        }

        public async ETTask Remove<K>()
        {
            try
            {
                var uiType = typeof(K).Name;

                await Remove(uiType);
            }
            catch (Exception e)
            {
                throw new Exception($" 错误: {e}");
            }
        }

        public async ETTask Remove(string uiType)
        {
            // The entry leaves uiDict before Dispose, so a later Create for the name loads a new
            // instance.
            if (uiDict.TryGetValue(uiType, out var ui))
            {
                uiDict.Remove(uiType);
                ui.Dispose();
            }

            await ETTask.CompletedTask;
        }

        public void RemoveAll()
        {
            // The keys are copied first because Remove changes uiDict, and changing it while
            // enumerating its Keys would throw.
            var arr = uiDict.Keys.ToArray();

            foreach (var key in arr)
            {
                Remove(key);
            }
        }

        public UI Get(string uiType)
        {
            this.uiDict.TryGetValue(uiType, out UI ui);
            return ui;
        }

        /// <summary>
        /// Returns null when nothing is registered under the name; the name defaults to K's type
        /// name.
        /// </summary>
        public UI Get<K>(string uiType = null)
            where K : UIBaseComponent, new()
        {
            try
            {
                uiType = uiType ?? typeof(K).Name;
                this.uiDict.TryGetValue(uiType, out UI ui);
                return ui;
            }
            catch (Exception e)
            {
                throw new Exception($"{uiType} UI 错误: {e}");
            }
        }


        [ObjectSystem]
        public class AwakeSys : AwakeSystem<UIComponent, Camera>
        {
            /// <summary>
            /// Forwards the camera to the private Awake when the component is created with one.
            /// </summary>
            public override void Awake(UIComponent self, Camera mainCam)
            {
                self.Awake(mainCam);
            }
        }
    }
}
