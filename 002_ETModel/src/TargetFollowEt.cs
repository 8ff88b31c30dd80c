/*
 * Keeps its GameObject at an offset from a target Transform on each LateUpdate, and animates that
 * offset when the game starts or goes to the menu. AwakeSys passes in a GameObject and a
 * Transform, which becomes both player and target, and Awake subscribes OnGameStart and OnGotoMenu
 * under the entity's InstanceId. isFollowPlayer gates the per-frame placement so scripted DOTween
 * moves are not overwritten, and _tween holds the running distance tween so a new one can replace
 * it.
 */
using DG.Tweening;
using ETModel;
using ETModel.ExtesionMethod;
using System;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ETModel
{
    [System.Serializable]
    [HideInHierarchy]
    public class TargetFollowEt : EtEntity
    {
        [NonSerialized]
        public Transform player;
        [NonSerialized]
        public Transform target;
        private bool isFollowPlayer;
        /// <summary>
        /// The vertical offset from the target used by LateUpdate; it is tweened to -16 on game
        /// start at level 4 and above, and to 0 on going to the menu.
        /// </summary>
        public float distance = -8f;

        public override void Dispose()
        {
            player = null;
            target = null;
            // Null-conditional so Dispose still finishes when Game.DelegateComponent is null;
            // UnSubAll drops both subscriptions made in Awake because they share InstanceId.
            Game.DelegateComponent?.UnSubAll(InstanceId);
            base.Dispose();
        }

        private void Awake(GameObject go, Transform player)
        {
            SetHierachyGo(go);
            this.player = player;
            this.target = player;
            Game.DelegateComponent.SubAcion(InstanceId,OnGameStart,"OnGameStart");
            Game.DelegateComponent.SubAcion(InstanceId, OnGotoMenu, "OnGotoMenu");
            isFollowPlayer = true;
        }

        private void OnGameStart()
        {
            // If no PlayerEt is found, nothing changes.
            if (!Game.UnitComponent.GetEntity(out PlayerEt player))
            {
                return;
            }
            // Below level 4 a two-step scripted move runs: 20 frames later the object moves toward
            // a height based on PropComponent.lastPos over 1.2 s; 2 s after that it moves back to
            // the follow offset over 1.5 s, and following resumes when that tween completes.
            if (player.playerDt.levelThis < 4)
            {
                isFollowPlayer = false;
                // AddTo(GameObject) disposes the pending timer chain if the object is destroyed
                // first.
                Observable.TimerFrame(20).Do(
                    _ =>
                    {
                        if (Game.Scene.GetComponent(out PropComponent propComponent))
                        {
                            Log.Error(propComponent.lastPos.y.ToString());
                            // Example: target y 10 and lastPos.y 30 give (0, 10, 0) + (0, -20,
                            // -50) = (0, -10, -50).
                            GameObject.transform.DOMove(new Vector3(0, target.transform.position.y, 0) + new Vector3(0, propComponent.lastPos.y - 50, -50), 1.2f);
                        }
                    })
                    .Delay(TimeSpan.FromSeconds(2))
                    .Subscribe(_ =>
                    {
                        GameObject.transform.DOMove(new Vector3(0, target.transform.position.y, 0) + new Vector3(0, distance, -50), 1.5f).onComplete=() =>
                        {
                            isFollowPlayer = true;
                        };
                    })
                    .AddTo(GameObject);
            }
            else
            {
                // Kills any earlier distance tween so that two tweens never write distance at
                // once.
                if (_tween != null)
                {
                    DOTween.Kill(_tween);
                }
                // Following stays on here, so LateUpdate carries the change as distance slides
                // from its current value to -16 over 1 s.
                _tween = DOTween.To(() => distance, x => distance = x, -16, 1);
            }

        }

        private Tweener _tween;

        private void OnGotoMenu()
        {
            if (_tween != null)
            {
                DOTween.Kill(_tween);
            }
            // Tweens distance to 0 over 1 s, replacing any tween still running.
            _tween = DOTween.To(() => distance, x => distance = x, 0, 1);
        }
        // Update is called once per frame
        public void LateUpdate()
        {
            // Unity's bool conversion is false for a destroyed Transform as well as for null.
            if (target)
            {
                if (isFollowPlayer)
                {
                    // x follows the target and z is the target's z minus 50; e.g. a target at (2,
                    // 10, 0) with distance -8 gives (2, 2, -50).
                    GameObject.transform.position = target.transform.position + new Vector3(0, distance, -50);
                }
            }
        }

        /// <summary>
        /// Forwards the GameObject and Transform given at creation to the private Awake.
        /// </summary>
        [ObjectSystem]
        class AwakeSys : AwakeSystem<TargetFollowEt, GameObject, Transform>
        {
            public override void Awake(TargetFollowEt self, GameObject go, Transform target)
            {
                self.Awake(go, target);
            }
        }
        [ObjectSystem]
        class LateUpdateSys : LateUpdateSystem<TargetFollowEt>
        {
            public override void LateUpdate(TargetFollowEt self)
            {
                self.LateUpdate();
            }
        }
    }
}
