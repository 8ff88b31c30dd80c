/*
 * Turns presses on an input image, or the Space key, into input events for the player and draws an
 * aiming line between the player's two weapons. Awake finds the child widgets and binds pointer
 * handlers, after a four-second delay on early levels. The press handler records recent tap times,
 * ignores presses under half a second apart and calls OnPointerUp, which fills the shared
 * InputBuffer, fires it on the OnChange key and passes the pointer data to PlayerDataPanel.
 * Releasing the pointer or Space marks that a weapon was touched, and Update runs a 2D line cast
 * each frame to place the aim line and hit marker.
 */
using Cinemachine;
using ETModel.ExtesionMethod;
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Async;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ETModel
{
    public class InputPanel : UIBaseComponent
    {
        [InjectUnity]
        public Image inputImg;

        [InjectUnity]
        public RectTransform inputDot1;
        [InjectUnity]
        public RectTransform inputDot2;
        [InjectUnity]
        public LineRenderer inputDotLine;

        /// <summary>
        /// Looked up through the unit component on every access rather than cached, so it follows
        /// whichever player entity currently exists.
        /// </summary>
        PlayerEt playerEt { get => Game.UnitComponent.GetEntity<PlayerEt>(); }

        /// <summary>
        /// One buffer reused for every fired input; OnPointerUp resets it right after firing, so
        /// anything reading it later sees isClicked false and millionSec 0.
        /// </summary>
        private InputBuffer _inputDt;

        private PlayerDataPanel dataPanel;

        /// <summary>
        /// Holds up to the four most recent press times from Time.realtimeSinceStartup, oldest
        /// first, for rapid-tap detection.
        /// </summary>
        public LinkedList<float> clickRecordList;

        /// <summary>
        /// Pointer data of the last accepted press; the Space key replays it.
        /// </summary>
        private PointerEventData _pointerEventData;

        private Canvas canvas;

        private bool _isDown;

        /// <summary>
        /// Time of the last accepted press; starting at 0 means a press is accepted once more than
        /// half a second has passed since startup.
        /// </summary>
        private float _lastDownTime;

        public UI_TutorialAnim ui_TutorialAnim;

        /// <summary>
        /// Drops every delegate subscription held under this instance id before releasing
        /// references, and destroys the tutorial animation object if one was set.
        /// </summary>
        public override void Dispose()
        {
            Game.DelegateComponent.UnSubAll(this.InstanceId);
            inputImg = null;

            _pointerEventData = null;
            dataPanel = null;
            canvas = null;

            base.Dispose();

            clickRecordList.Clear();
            clickRecordList = null;
            if (ui_TutorialAnim != null)
            {
                Game.Destroy(ui_TutorialAnim.gameObject);
            }
            ui_TutorialAnim = null;
        }

        /// <summary>
        /// Two-point buffer for the aim line, allocated on first use in Update and reused each
        /// frame.
        /// </summary>
        private Vector3[] lineRenderPosList;

        void Awake(EWindowLayer layer)
        {
            this.defaultLayer = layer;

            inputImg = inputImg.GetComponentFromDescendants(Parent.GameObject.transform, "inputImg");

            inputDot1 = inputDot1.GetComponentFromDescendants(Parent.GameObject.transform, "inputDot1");
            inputDot2 = inputDot2.GetComponentFromDescendants(Parent.GameObject.transform, "inputDot2");
            inputDotLine = inputDotLine.GetComponentFromDescendants(Parent.GameObject.transform, "inputDotLine");

            clickRecordList = new LinkedList<float>();

            // Keeps an existing reference, otherwise fetches the PlayerDataPanel that receives
            // each pointer event from OnPointerUp.
            dataPanel = dataPanel ?? Game.UIComponent.Get<PlayerDataPanel>(null).GetComponent<PlayerDataPanel>();
            _inputDt = new InputBuffer();

            if (Game.UnitComponent.GetEntity<PlayerEt>(out PlayerEt playerEt))
            {
                // Levels below 4 bind input only after a four-second timer, whose subscription is
                // tied to this panel's GameObject by AddTo; without a player entity no input is
                // bound at all.
                if (playerEt.playerDt.levelThis < 4)

                    Observable.Timer(TimeSpan.FromSeconds(4)).Subscribe(__ =>
                    {
                        BindInputEvent(layer);
                    }).AddTo(GameObject);
                else
                    BindInputEvent(layer);
            }
        }

        private void BindInputEvent(EWindowLayer layer)
        {
            // Input is bound only when the UI component has a canvas object for this layer;
            // otherwise the image gets no triggers.
            if (Game.UIComponent.layersDict.TryGetValue((int)layer, out GameObject canvasObj))
            {
                canvas = canvasObj.GetComponent<Canvas>();

                inputImg.gameObject.AddComponent<ObservablePointerDownTrigger>()
                                .OnPointerDownAsObservable().Subscribe(async x =>
                                {
                                    //连续点击检测
                                    if (this.clickRecordList.Count >= 4)
                                    {
                                        // Dropping the oldest entry before appending keeps the
                                        // record at four entries at most.
                                        clickRecordList.RemoveFirst();
                                    }
                                    clickRecordList.AddLast(Time.realtimeSinceStartup);

                                    //可能是果冻操作,清空记录
                                    bool isPossibleJelly = true;
                                    // Four taps count as rapid only when every gap between
                                    // neighbours is at most 0.5 seconds: taps at 0.0, 0.3, 0.6 and
                                    // 0.9 are flagged and the record cleared, while 0.0, 0.3, 0.9
                                    // and 1.2 are not because of the 0.6 gap.
                                    if (this.clickRecordList.Count >= 4)
                                    {
                                        for (var node = this.clickRecordList.First; node != null; node = node.Next)
                                        {
                                            if (node.Next != null)
                                            {
                                                if (node.Next.Value - node.Value > 0.5f)
                                                {
                                                    isPossibleJelly = false;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        isPossibleJelly = false;
                                    }

                                    if (isPossibleJelly)
                                    {
                                        clickRecordList.Clear();
                                        Log.Error("连续点击");
                                    }

                                    // Presses closer than 0.5 seconds to the last accepted one
                                    // fire no input, though they still count in the tap record
                                    // above.
                                    if (Time.realtimeSinceStartup - _lastDownTime > 0.5f)
                                    {
                                        _lastDownTime = Time.realtimeSinceStartup;
                                        _pointerEventData = x;
                                        _isDown = true;
                                        // The input fires on press: OnPointerUp is invoked here
                                        // directly, and OnInputPointerDown is raised with true
                                        // afterwards.
                                        OnPointerUp(x);

                                        Game.DelegateComponent.Fire(true, extraKey: "OnInputPointerDown");
                                    }
                                }).AddTo(this.inputImg.gameObject);

                // Release only flags on the current player unit that a weapon was touched.
                inputImg.gameObject.AddComponent<ObservablePointerUpTrigger>()
                                .OnPointerUpAsObservable().Subscribe(x =>
                                {
                                    if (Game.UnitComponent.GetEntity<PlayerUnitEt>(out PlayerUnitEt playerUnitEt))
                                    {
                                        playerUnitEt.bAnyWeaponTouched = true;
                                    }
                                }).AddTo(this.inputImg.gameObject);
            }
        }

        /// <summary>
        /// Converts the distance between the two on-screen dots into a duration value, fires it and
        /// then hands the pointer data on.
        /// </summary>
        private void OnPointerUp(PointerEventData pData)
        {
            _isDown = false;

            Vector2 dot1ToDot2 = inputDot1.anchoredPosition - inputDot2.anchoredPosition;

            float raycastLength = dot1ToDot2.magnitude;

            // Above level 100 the dots and line are hidden on each input.
            if (playerEt.playerDt.levelThis > 100)
            {
                inputDot1.gameObject.SetActive(false);
                inputDot2.gameObject.SetActive(false);
                inputDotLine.gameObject.SetActive(false);
            }

            // Example: dots 200 units apart give r 0.5 and millionSec 1500; 400 units apart give r
            // 1 and 3000.
            float r = raycastLength / 400f;

            _inputDt.millionSec = (int)(r * 3000f);
            _inputDt.isClicked = true;

            Game.DelegateComponent.Fire(_inputDt, extraKey: "OnChange");
            _inputDt.isClicked = false;
            _inputDt.millionSec = 0;
            dataPanel.OnPointerUp(pData);
            // Current strength is stored as last strength only after the input has been fired and
            // forwarded.
            playerEt.playerUnitDt.lastStrength = playerEt.playerUnitDt.curStrength;
        }

        void Update()
        {
            if (this.inputImg)
            {
                // Space mirrors a tap using the pointer data of the last accepted press and its
                // release mirrors the pointer-up handler; unlike a tap it skips the half-second
                // gap and the tap record.
                if (Input.GetKeyDown(KeyCode.Space) && playerEt)
                {
                    _isDown = true;
                    OnPointerUp(_pointerEventData);
                }
                if (Input.GetKeyUp(KeyCode.Space))
                {
                    if (Game.UnitComponent.GetEntity<PlayerUnitEt>(out PlayerUnitEt playerUnitEt))
                    {
                        playerUnitEt.bAnyWeaponTouched = true;
                    }
                }
            }

            // The hit marker is hidden every frame and shown again only when this frame's cast
            // hits, so it never stays at an old point.
            inputDot1.gameObject.SetActive(false);
            if (playerEt && playerEt.playerDt.levelThis <= 100)
            {
                if (Game.UnitComponent.GetEntity<PlayerUnitEt>(out PlayerUnitEt playerUnitEt))
                {
                    if (playerUnitEt.bChangeWeaponLock == false)
                    {
                        Vector2 curPos = playerUnitEt.CurWeapon.GameObject.transform.position;

                        // 1 - curIndex picks the other weapon of the pair: with curIndex 0 it
                        // reads entry 1, with curIndex 1 entry 0.
                        Vector2 nextPos = playerUnitEt.weaponEtList[1 - playerUnitEt.curIndex].GameObject.transform.position;

                        Vector2 direction = (nextPos - curPos);

                        Vector2 nDir = direction.normalized;

                        if (lineRenderPosList == null) lineRenderPosList = new Vector3[2];

                        // The visible line starts one unit past the other weapon, along the
                        // direction leading away from the current one.
                        lineRenderPosList[0] = nextPos + nDir * 1;

                        // Casts at most 50 units and tests only physics layer 14, given by the
                        // mask 1 << 14.
                        RaycastHit2D raycastHit2D = Physics2D.Linecast(nextPos, nextPos + nDir * 50, layerMask: 1 << 14);

                        if (raycastHit2D)
                        {
                            // This point equals the hit point on the ray, so the line ends where
                            // the marker is placed.
                            lineRenderPosList[1] = nextPos + nDir * (raycastHit2D.point - nextPos).magnitude;
                            inputDot1.transform.position = raycastHit2D.point;
                            inputDot1.gameObject.SetActive(true);
                        }
                        else
                        {
                            lineRenderPosList[1] = nextPos + nDir * 50;
                        }
                        inputDotLine.SetPositions(lineRenderPosList);
                    }
                    else
                    {
                        // While weapon change is locked, both points collapse to the origin so the
                        // line has zero length.
                        if (lineRenderPosList == null) lineRenderPosList = new Vector3[2];
                        lineRenderPosList[0] = Vector3.zero;
                        lineRenderPosList[1] = Vector3.zero;
                        inputDotLine.SetPositions(lineRenderPosList);
                    }
                }
            }
        }

        public override ETTask OnClosing()
        {
            return ETTask.CompletedTask;
        }

        public override ETTask OnShowing()
        {
            return ETTask.CompletedTask;
        }

        [ObjectSystem]
        private class AwakeSys : AwakeSystem<InputPanel, EWindowLayer>
        {
            /// <summary>
            /// Forwards the layer given when the panel is created to the private Awake.
            /// </summary>
            public override void Awake(InputPanel self, EWindowLayer layer)
            {
                self.Awake(layer);
            }
        }

        [ObjectSystem]
        private class UpdateSys : UpdateSystem<InputPanel>
        {
            /// <summary>
            /// Called each frame to keep the aim line and marker current.
            /// </summary>
            public override void Update(InputPanel self)
            {
                self.Update();
            }
        }
    }
}
