/*
 * Drives one physics weapon of a player unit in 2D. Awake loads this weapon's saved
 * WeaponUnitData, keyed by its index, and hands it to a view component. It caches the joint,
 * collider and rigidbody, subscribes to collision and trigger streams, and registers named
 * delegate events that save the data on game end and app quit. A prop collision reports the hit to
 * the parent unit and parents a new anchor to the prop, so Follow can keep the weapon stuck to it;
 * an EndGame-tagged prop leads to a win. A BlackHole trigger plays an explosion, hides the weapon
 * and leads to a loss. The OnFire* methods are async waits that check their condition once per
 * FixedUpdate.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using ETModel.Common;
using UniRx;
using UniRx.Async;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Rendering.PostProcessing;
namespace ETModel
{
    [System.Serializable]
    [HideInHierarchy]
    public class PlayerWeaponEt : EtEntity
    {
        public DistanceJoint2D joint;
        public CircleCollider2D col;
        public Rigidbody2D rb;
        /// <summary>
        /// Used as the save key for unitData, and in collisions as a position in the parent's
        /// two-entry weapon list via 1-index.
        /// </summary>
        public int index;
        private PlayerUnitEt _playerUnitEt;
        private PlayerEt _playerEt;
        /// <summary>
        /// Anchor created at the contact point of the latest prop hit and parented to that prop;
        /// null until the first hit, which keeps Follow a no-op.
        /// </summary>
        public Transform followItem;
        public CircleCollider2D trigger;
        /// <summary>
        /// Weapon position minus anchor position, taken on a non-EndGame hit so Follow keeps the
        /// weapon at the same spot relative to the moving prop.
        /// </summary>
        public Vector2 offset;
        public WeaponUnitData unitData;
        /// <summary>
        /// Set by OnDead so that a later SetGravityScale call with a Dynamic body cannot re-enable
        /// the joint.
        /// </summary>
        public bool isLoseCantUseJoint;
        private Tween _scaleTween;
        private IDisposable _scaleRestoreTimer;
        /// <summary>
        /// Raised by the "OnFireWeapon" event; OnFireThird clears it on entry and stops waiting
        /// once it turns true.
        /// </summary>
        bool isOnFireWeapon = false;

        public override void Dispose()
        {
            // Removes every delegate handler that Awake registered under this InstanceId, so the
            // save and end-of-game handlers stop firing for a disposed weapon.
            Game.DelegateComponent.UnSubAll(this.InstanceId);
            joint = null;
            col = null;
            rb = null;
            _playerUnitEt = null;
            followItem = null;
            trigger = null;
            _playerEt = null;
            _scaleTween.Kill();
            _scaleTween = null;
            _scaleRestoreTimer?.Dispose();
            _scaleRestoreTimer = null;
            base.Dispose();
        }

        [ObjectSystem]
        private class AwakeSys : AwakeSystem<PlayerWeaponEt, GameObject, int>
        {
            public override void Awake(PlayerWeaponEt self, GameObject go, int index)
            {
                self.Awake(go, index);
            }
        }


        /// <summary>
        /// Order matters: index must be set before the load, because it is the save key, and the
        /// view gets the loaded data before the physics references are cached.
        /// </summary>
        void Awake(GameObject go, int index)
        {
            this.index = index;
            SetHierachyGo(go);
            unitData = Game.SaveComponent.LoadData<WeaponUnitData>(index.ToString(), true);
            PlayerWeaponViewComponent viewComponent = this.AddComponent<PlayerWeaponViewComponent>();
            viewComponent.OnAwake();
            viewComponent.OnWeaponUnitDataChange(unitData);
            joint = this.GameObject.GetComponent<DistanceJoint2D>();
            col = this.GameObject.GetComponent<CircleCollider2D>();
            rb = this.GameObject.GetComponent<Rigidbody2D>();
            _playerUnitEt = this.GetParent<PlayerUnitEt>();
            _playerEt = Game.UnitComponent.GetEntity<PlayerEt>();
            // GetComponentsInChildren also returns the root's own colliders, so this skips the
            // main collider found above and takes the first other circle collider as the trigger.
            trigger = Array.Find(this.GameObject.GetComponentsInChildren<CircleCollider2D>(), x => x != col);
            // AddTo ties each subscription to the GameObject, so collision and trigger handling
            // ends when that object is destroyed.
            GameObject.AddComponent<ObservableCollision2DTrigger>().OnCollisionEnter2DAsObservable().Subscribe(col => { this.OnCollisionEnter2D(col).Coroutine(); }).AddTo(GameObject);
            this.GameObject.AddComponent<ObservableTrigger2DTrigger>().OnTriggerEnter2DAsObservable().Subscribe(collider => { this.OnTriggerEnter2D(collider).Coroutine(); }).AddTo(GameObject);
            Game.DelegateComponent.SubAcion(this.InstanceId, OnGameEnd, "OnBeforeGameEnd");
            Game.DelegateComponent.SubAcion(this.InstanceId, () => { isOnFireWeapon = true; }, "OnFireWeapon");
            Game.DelegateComponent.SubAcion(this.InstanceId, OnAppQuit, "OnAppQuit");
        }

        void OnAppQuit()
        {
            Game.SaveComponent.SaveData<WeaponUnitData>(unitData, this.index.ToString(), true);
        }

        void OnGameEnd()
        {
            GetComponent<PlayerWeaponViewComponent>().OnGameEnd();
            Game.SaveComponent.SaveData<WeaponUnitData>(unitData, this.index.ToString(), true);
        }

        public void OnWeaponUnitDataChange()
        {
            GetComponent<PlayerWeaponViewComponent>().OnWeaponUnitDataChange(unitData);
        }

        /// <summary>
        /// Only acts when the body is slower than lowPushVelocityThreshold. It pushes perpendicular
        /// to normalDir, and the sign of the current horizontal velocity picks which side. The
        /// force is mass times (lowPushForceManitute minus speed), so a slower body gets a larger
        /// push. Example: normalDir (1,0) and velocity (0.5,0) give up = (0,1), an upward push of
        /// mass*(F-0.5).
        /// </summary>
        public void AddForce(Vector2 normalDir)
        {
            var cfg = _playerEt.levelCfg;
            if (rb.velocity.magnitude < cfg.lowPushVelocityThreshold)
            {
                Vector2 tempDir = rb.velocity.normalized;
                // A zero velocity normalizes to zero, so x is 0, neither branch runs, and no force
                // is applied.
                if (tempDir.x > 0)
                {
                    Vector3 up = new Vector3(-normalDir.y, normalDir.x);
                    rb.AddForce(up * rb.mass * (cfg.lowPushForceManitute - rb.velocity.magnitude), ForceMode2D.Force);
                }
                else if (tempDir.x < 0)
                {
                    Vector3 up = new Vector3(normalDir.y, -normalDir.x);
                    rb.AddForce(up * rb.mass * (cfg.lowPushForceManitute - rb.velocity.magnitude), ForceMode2D.Force);
                }
            }
        }
        public void ChangeDistance(float distance)
        {
            // Unity's bool check skips the assignment when the joint is missing or destroyed.
            if (joint)
            {
                joint.distance = distance;
            }
        }

        public async ETVoid OnTriggerEnter2D(Collider2D col)
        {
            // Only BlackHole-tagged triggers react, and only while a GameProcessComponent exists.
            if (col.gameObject.CompareTag("BlackHole"))
            {
                if (Game.Scene.GetComponent<GameProcessComponent>(out var gameProcess))
                {
                    var res = Game.AAComponent.Instantiate("Particle_ColorExplodeInBlackHole", this.GameObject.transform.position, Quaternion.identity, Parent.GameObject.transform);
                    // This callback runs whenever the addressable load completes, independently of
                    // the panel removals awaited below. The weapon is hidden even if no particle
                    // was produced.
                    res.Completed += (AsyncOperationHandle<GameObject> x) =>
                    {
                        // The hit sound plays only when both a DiedAreaEt entity and an
                        // AudioComponent are present.
                        if (Game.UnitComponent.GetEntity<DiedAreaEt>(out var black) && Game.Scene.GetComponent<AudioComponent>(out var audio))
                        {
                            audio.TryPlay("BlackHoleHit");
                        }
                        GameObject particleGo = x.Result;
                        if (particleGo)
                        {
                            ParticleSystem ps = particleGo.GetComponent<ParticleSystem>();
                            if (ps)
                            {
                                // Tints the burst with this weapon's material HDR color, at alpha
                                // 0.8 for the main system and 0.25 for the sub-particle.
                                Color hdrColor = GameObject.GetComponent<SpriteRenderer>().material.GetColor("_HdrColor");
                                hdrColor.a = 0.8f;
                                ps.startColor = hdrColor;
                                Transform sub = particleGo.transform.Find("SubParticle");
                                if (sub)
                                {
                                    hdrColor.a = 0.25f;
                                    sub.GetComponent<ParticleSystem>().startColor = hdrColor;
                                    sub.gameObject.SetActive(true);
                                }
                                particleGo.gameObject.transform.localScale = new Vector3(4, 4, 1);
                                particleGo.gameObject.SetActive(true);
                            }
                        }
                        GameObject.SetActive(false);
                    };
                    await Game.UIComponent.Remove<BackPanel>();
                    await Game.UIComponent.Remove<PlayerDataPanel>();
                    await Game.UIComponent.Remove<LevelDataPanel>();
                    await Game.UIComponent.Remove<InputPanel>();
                    // Resets timeScale to 1, because the delay below runs on scaled time. With a
                    // slowed scale, the 0.5 s wait before the loss would stretch.
                    Time.timeScale = 1;
                    await UniTask.Delay(TimeSpan.FromSeconds(0.5f), ignoreTimeScale: false);
                    gameProcess.GameWinOrLose(false);
                }
            }
        }
        public async ETVoid OnCollisionEnter2D(Collision2D col)
        {
            // Non-prop collisions are ignored entirely.
            PropPBase prop = col.collider.GetComponent<PropPBase>();
            if (prop != null)
            {
                // The parent's list holds two weapons and curIndex selects the current one.
                // Example: with curIndex 0, this branch runs for weaponEtList[1]. It then measures
                // from weaponEtList[1-index] to the prop, and a gap over 45 units reports a
                // long-range hit by passing true.
                if (_playerUnitEt.weaponEtList[1-_playerUnitEt.curIndex] == this)
                {
                    float distance = (_playerUnitEt.weaponEtList[1-index].GameObject.transform.position - col.collider.gameObject.transform.position).magnitude;
                    if (distance > 45f)
                    {
                        Log.TestBlue($"超远距离击中：{distance}");
                        _playerUnitEt.OnWeaponHitProp(true).Coroutine();
                    }
                    else
                    {
                        _playerUnitEt.OnWeaponHitProp().Coroutine();
                    }   
                }
                else
                {
                    _playerUnitEt.OnWeaponHitProp().Coroutine();
                }
               
                prop.OnCollided();
                // A hit by the non-current weapon counts as a fired hit. hitAmount only grows
                // while the unit is firing. A hit by the current weapon reports the weapon as back
                // instead.
                if (this != _playerUnitEt.CurWeapon)
                {
                    if (_playerUnitEt.bfiring && Game.UnitComponent.GetEntity<PlayerEt>(out var playerEt))
                    {
                        playerEt.thislevelEventStats.hitAmount++;
                    }
                    _playerUnitEt.bfireWeaponTouched = true;
                    _playerUnitEt.OnFirehited().Coroutine();
                }
                else
                {
                    _playerUnitEt.OnWeaponBack();
                }

                var propCmpnt = Game.Scene.GetComponent<PropComponent>();
                // A new anchor is made on every prop hit and parented to the prop, so it moves
                // with the prop; the prop also keeps a reference to it.
                followItem = new GameObject("WeaponFollowItem").transform;
                followItem.transform.position = col.contacts[0].point;
                followItem.SetParent(prop.gameObject.transform);
                prop.followItem = followItem.gameObject;
                // Retagging to Untagged and moving to the Default layer keep this prop from ending
                // the game again. The sequence then removes the panels, restores timeScale, and
                // waits 15 frames before firing OnBeforeWinOrLose and 45 more before declaring the
                // win.
                if (prop.gameObject.tag == "EndGame")
                {
                    prop.gameObject.tag = "Untagged";
                    prop.gameObject.layer = LayerNames.GetLayerInt("Default");
                    propCmpnt.Last = prop;
                    await Game.UIComponent.Remove<BackPanel>();
                    await Game.UIComponent.Remove<PlayerDataPanel>();
                    await Game.UIComponent.Remove<LevelDataPanel>();
                    await Game.UIComponent.Remove<InputPanel>();
                    Time.timeScale = 1;
                    await UniTask.DelayFrame(15);
                    Game.DelegateComponent.FireAction("OnBeforeWinOrLose");
                    await UniTask.DelayFrame(45);
                    await Game.Scene.GetComponent<GameProcessComponent>().GameWinOrLose(true);
                }
                else
                {
                    prop.gameObject.tag = "Untagged";
                    // Example: weapon at (2,3) and anchor at (1,1) give an offset of (1,2).
                    offset = this.GameObject.transform.position - followItem.transform.position;
                    propCmpnt.Last = prop;
                }

                // Spawns the burst on the prop for both branches, tinted with the prop's
                // mainColor.
                Game.AAComponent.Instantiate("Particle_ColorExplode", prop.gameObject.transform.position, Quaternion.identity, prop.gameObject.transform).Completed += (AsyncOperationHandle<GameObject> x) =>
                {
                    GameObject particleGo = x.Result;
                    if (particleGo)
                    {
                        ParticleSystem ps = particleGo.GetComponent<ParticleSystem>();
                        if (ps)
                        {
                            Color hdrColor = prop.mainColor;
                            hdrColor.a = 0.8f;
                            ps.startColor = hdrColor;
                            Transform sub = particleGo.transform.Find("SubParticle");
                            if (sub)
                            {
                                hdrColor.a = 0.25f;
                                sub.GetComponent<ParticleSystem>().startColor = hdrColor;
                                sub.gameObject.SetActive(true);
                            }
                            particleGo.gameObject.transform.localScale = new Vector3(4, 4, 1);
                            particleGo.gameObject.SetActive(true);
                        }
                    }
                };
            }
        }

        public void Follow()
        {
            if (followItem != null)
            {
                this.GameObject.transform.position = (Vector3)offset + followItem.transform.position;
            }
        }

        public void CauseDamage(Collision2D col)
        {
            if (col != null)
            {
                Debug.Log(col.collider.name);
            }
        }

        /// <summary>
        /// Kinematic and Static bodies only disable the joint and leave gravityScale unchanged. A
        /// Dynamic body takes the new gravity scale and continuous collision detection, and its
        /// joint is enabled unless OnDead has run.
        /// </summary>
        public void SetGravityScale(float scale, RigidbodyType2D type2D = RigidbodyType2D.Dynamic)
        {
            rb.bodyType = type2D;
            switch (type2D)
            {
                case RigidbodyType2D.Kinematic:
                    {
                        joint.enabled = false;
                    }
                    break;
                case RigidbodyType2D.Static:
                    {
                        joint.enabled = false;
                    }
                    break;
                default:
                    {
                        rb.gravityScale = scale;
                        rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
                        joint.enabled = !isLoseCantUseJoint;
                    }
                    break;
            }
        }

        /// <summary>
        /// Disables only the main collider; the separate trigger collider stays enabled.
        /// </summary>
        public void OnDead()
        {
            this.GameObject.GetComponent<DistanceJoint2D>().enabled = false;
            isLoseCantUseJoint = true;
            col.enabled = false;
        }

        /// <summary>
        /// Does nothing unless the weapon has a child Canvas. The weapon scales to 3x over 1 s
        /// while the canvas shrinks to 0.005. Another hit kills the running tween and restarts the
        /// 15 s timer, so the restore to 1x scale and 0.01 canvas happens 15 s after the latest
        /// hit.
        /// </summary>
        public void OnHitStar()
        {
            Canvas canvas = this.GameObject.GetComponentInChildren<Canvas>();
            if (canvas)
            {
                _scaleTween?.Kill();
                _scaleTween = this.GameObject.transform.DOScale(new Vector3(3, 3, 1), 1).SetEase(Ease.InBounce);
                canvas.transform.localScale = Vector3.one * 0.005f;
                _scaleRestoreTimer?.Dispose();
                _scaleRestoreTimer = Observable.Timer(TimeSpan.FromSeconds(15)).Subscribe(_ =>
                {
                    _scaleTween?.Kill();
                    _scaleTween = this.GameObject.transform.DOScale(Vector3.one, 1).SetEase(Ease.InBounce);
                    if (canvas)
                    {
                        canvas.transform.localScale = Vector3.one * 0.01f;
                    }
                }).AddTo(GameObject);
            }
        }

        /// <summary>
        /// Starts at dir*fireInitSpeed and then adds dir*fireAcceleration*fixedDeltaTime each
        /// physics step until any weapon of the unit has touched something. Example: speed 10,
        /// acceleration 20 and a step of 0.02 add 0.4 per step along a unit dir: 10, 10.4, 10.8. A
        /// longer dir scales every term.
        /// </summary>
        public async UniTask OnFireFirst(Vector2 dir)
        {
            var unit = _playerEt.playerUnitDt;
            rb.velocity = dir * unit.fireInitSpeed;
            while (this && !_playerUnitEt.bAnyWeaponTouched)
            {
                rb.velocity += dir * unit.fireAcceleration * Time.fixedDeltaTime;
                await UniTask.DelayFrame(1, PlayerLoopTiming.FixedUpdate);
            }
        }

        void OnBlackHoleExplodeLoaded(AsyncOperationHandle<GameObject> x)
        {
            if (Game.UnitComponent.GetEntity<DiedAreaEt>(out var black) && Game.Scene.GetComponent<AudioComponent>(out var audio))
            {
                audio.TryPlay("BlackHoleHit");
            }
            GameObject particleGo = x.Result;
            if (particleGo)
            {
                ParticleSystem ps = particleGo.GetComponent<ParticleSystem>();
                if (ps)
                {
                    Color hdrColor = GameObject.GetComponent<SpriteRenderer>().material.GetColor("_HdrColor");
                    hdrColor.a = 0.8f;
                    ps.startColor = hdrColor;
                    Transform sub = particleGo.transform.Find("SubParticle");
                    if (sub)
                    {
                        hdrColor.a = 0.25f;
                        sub.GetComponent<ParticleSystem>().startColor = hdrColor;
                        sub.gameObject.SetActive(true);
                    }
                    particleGo.gameObject.transform.localScale = new Vector3(4, 4, 1);
                    particleGo.gameObject.SetActive(true);
                }
            }
            GameObject.SetActive(false);
        }

        /// <summary>
        /// Starting at float.MaxValue forces the first check. The wait ends once the distance to
        /// center is within data.distance plus fireSecondDistanceThreshold; for example 5 + 0.5
        /// ends at 5.5 or less. The check comes before the delay, so an already-close weapon
        /// returns without waiting a step.
        /// </summary>
        public async UniTask OnFireSecond(PlayerWeaponEt center)
        {
            float distanceToCenter = float.MaxValue;
            while (this && distanceToCenter > _playerUnitEt.data.distance + this._playerEt.playerUnitDt.fireSecondDistanceThreshold)
            {
                distanceToCenter = (this.GameObject.transform.position - center.GameObject.transform.position).magnitude;
                if (distanceToCenter <= _playerUnitEt.data.distance + _playerEt.playerUnitDt.fireSecondDistanceThreshold)
                {
                    break;
                }
                await UniTask.DelayFrame(1, PlayerLoopTiming.FixedUpdate);
            }
        }

        /// <summary>
        /// Uses the same distance rule with a fixed 0.1 margin. Clearing the flag first means only
        /// an "OnFireWeapon" event raised during this wait can end it early.
        /// </summary>
        public async UniTask OnFireThird(PlayerWeaponEt center)
        {
            float distanceToCenter = float.MaxValue;
            isOnFireWeapon = false;
            while (!isOnFireWeapon && this && distanceToCenter > _playerUnitEt.data.distance + 0.1f)
            {
                if (!isOnFireWeapon)
                {
                    distanceToCenter = (this.GameObject.transform.position - center.GameObject.transform.position).magnitude;
                    if (distanceToCenter <= _playerUnitEt.data.distance + 0.1f)
                    {
                        break;
                    }
                }
                await UniTask.DelayFrame(1, PlayerLoopTiming.FixedUpdate);
            }
        }
    }
}
