/*
 * Drives a player rig of two weapon entities joined by a hinge. The weapon at curIndex is held
 * Static as the anchor while the other is moved by physics; a click fires the loose weapon, and a
 * hit makes it the new anchor. Input arrives as InputBuffer events through PlayerDataChange, which
 * starts the async FireWeapon; that waits frame by frame until bAnyWeaponTouched is set by a prop
 * hit or a timeout, then OnFirehited runs the weapons' later fire phases and OnWeaponBack settles
 * the combo. OnWeaponHitProp and OnWeaponBack share lastHitTime to grow or reset the combo kept on
 * the PlayerEt's playerUnitDt and to award energy and score. Awake must run before the update
 * systems, since it builds the weapon list and caches every transform they read.
 */
using ETModel.Common;
using UnityEngine;
using UniRx;
using DG.Tweening;
using System.Collections.Generic;
using ETModel.ExtesionMethod;

namespace ETModel
{
    [System.Serializable]
    [HideInHierarchy]
    public class PlayerUnitEt : EtEntity
    {
        /// <summary>
        /// Set to the newest rig in Awake; Dispose clears it only while it still refers to the rig
        /// being disposed, so disposing an older rig leaves a newer one reachable.
        /// </summary>
        public static PlayerUnitEt instance;

        /// <summary>
        /// Not stored: each read looks up the PlayerEt through Game.UnitComponent and returns its
        /// playerUnitDt, so distance and gravityScale always follow that entity's current data.
        /// </summary>
        public PlayerUnitData data { get => Game.UnitComponent.GetEntity<PlayerEt>().playerUnitDt; }
        /// <summary>
        /// One instance is reused for every camera offset published from FixedUpdate; its offset is
        /// overwritten before each Fire.
        /// </summary>
        public CameraOffsetData cameraOffsetData;
        [InjectUnity] public Transform weapon1;
        [InjectUnity] public Transform weapon2;
        [InjectUnity] public Transform hinge;
        [InjectUnity] public Transform mMan;
        /// <summary>
        /// Holds the two weapons built in Awake, weapon1 at index 0 and weapon2 at index 1;
        /// curIndex and the wrap in ChangeWeapon index into it.
        /// </summary>
        public List<PlayerWeaponEt> weaponEtList;
        public BoxCollider2D hingeCol;
        public LineRenderer lineRenderer;
        /// <summary>
        /// Taken from lineRenderer.material in Awake; LateUpdate sets its HDR color each frame and
        /// Dispose destroys it.
        /// </summary>
        Material lineRenderMat;
        public Queue<InputBuffer> inputBufferQ;
        /// <summary>
        /// Index of the anchor weapon, which ChangeWeapon makes Static; the other index is the free
        /// weapon that gets fired and pushed.
        /// </summary>
        public int curIndex;
        /// <summary>
        /// Three-slot buffer refilled each LateUpdate with weapon1, the midpoint and weapon2, so
        /// SetPositions needs no new array per frame.
        /// </summary>
        Vector3[] cachePosition;
        public int count;
        /// <summary>
        /// Time.realtimeSinceStartup of the last counted hit, or 0 after OnWeaponBack resets the
        /// combo; both combo methods measure their gaps from it.
        /// </summary>
        public float lastHitTime;
        public PlayerWeaponEt CurWeapon => weaponEtList[curIndex];
        public System.IDisposable fireTimeout;
        /// <summary>
        /// Set when a shot starts and cleared by OnFirehited after the second phase; while set,
        /// PlayerDataChange ignores clicks.
        /// </summary>
        public bool bChangeWeaponLock;

        /// <summary>
        /// Cleared when a shot starts; the fire timeout, OnWeaponHitProp and Dispose set it, which
        /// ends the per-frame wait in FireWeapon.
        /// </summary>
        public bool bAnyWeaponTouched;

        /// <summary>
        /// Cleared when a shot starts and read once the wait ends: if still false, FireWeapon
        /// settles the shot as a miss through OnFirehited(false); if true, it returns without doing
        /// so.
        /// </summary>
        public bool bfireWeaponTouched;

        /// <summary>
        /// True from the start of FireWeapon; OnFirehited clears it only if no newer shot has taken
        /// the lock.
        /// </summary>
        public bool bfiring;


        public override void Dispose()
        {
            // Removes every delegate registered under InstanceId first, so no further InputBuffer
            // reaches PlayerDataChange during teardown.
            Game.DelegateComponent.UnSubAll(InstanceId);
            if (this == instance)
            {
                instance = null;
            }
            foreach (var weaponEt in weaponEtList)
            {
                weaponEt?.Dispose();
            }
            weaponEtList.Clear();
            Game.DestroyUnityObject(lineRenderMat);
            lineRenderMat = null;
            weapon1 = null;
            weapon2 = null;
            hinge = null;
            mMan = null;
            lineRenderer = null;
            hingeCol = null;
            inputBufferQ.Clear();
            inputBufferQ = null;
            fireTimeout?.Dispose();
            fireTimeout = null;
            hitStarTimer?.Dispose();
            hitStarTimer = null;
            // Setting the flag lets a FireWeapon loop still waiting for a touch stop skipping
            // frames.
            bAnyWeaponTouched = true;
            base.Dispose();

        }

        [ObjectSystem]
        class AwakeSys : AwakeSystem<PlayerUnitEt, GameObject>
        {
            public override void Awake(PlayerUnitEt self, GameObject go)
            {
                self.Awake(go);
            }
        }
        [ObjectSystem]
        private class LateUpdateSys : LateUpdateSystem<PlayerUnitEt>
        {
            public override void LateUpdate(PlayerUnitEt self)
            {
                self.LateUpdate();
            }
        }

        [ObjectSystem]
        private class FixedUpdateSys : FixedUpdateSystem<PlayerUnitEt>
        {
            public override void FixedUpdate(PlayerUnitEt self)
            {
                self.FixedUpdate();
            }
        }
        /// <summary>
        /// The four transforms are found by name under the rig's GameObject, and the hinge must
        /// carry both a BoxCollider2D and a LineRenderer, since the following steps use them
        /// without null checks.
        /// </summary>
        private void Awake(GameObject go)
        {
            //增加模型节点
            instance = this;
            this.SetHierachyGo(go);

            weapon1 = weapon1.GetComponentFromDescendants<Transform, Transform>(GameObject.transform, "weapon1");
            weapon2 = weapon2.GetComponentFromDescendants<Transform, Transform>(GameObject.transform, "weapon2");
            hinge = hinge.GetComponentFromDescendants<Transform, Transform>(GameObject.transform, "hinge");
            mMan = mMan.GetComponentFromDescendants<Transform, Transform>(GameObject.transform, "mMan");

            hingeCol = hinge.GetComponent<BoxCollider2D>();
            lineRenderer = hinge.GetComponent<LineRenderer>();
            lineRenderMat = lineRenderer.material;
            // Keeps a buffer already assigned; otherwise allocates the three slots LateUpdate
            // fills.
            cachePosition = cachePosition ?? new Vector3[3];

            // World space is needed because LateUpdate writes the weapons' world positions
            // straight into the line.
            lineRenderer.useWorldSpace = true;
            cameraOffsetData = new CameraOffsetData();



            weaponEtList = new List<PlayerWeaponEt>();
            // Each weapon is created as a child of this entity with its GameObject and its list
            // index.
            weaponEtList.Add(ComponentFactory.CreateWithParent<PlayerWeaponEt, GameObject, int>(this, weapon1.gameObject, 0));
            weaponEtList.Add(ComponentFactory.CreateWithParent<PlayerWeaponEt, GameObject, int>(this, weapon2.gameObject, 1));
            curIndex = 0;
            // With indexIncrease false the anchor stays at 0 and the other weapon gets gravity 0,
            // so nothing falls until OnGameStart applies data.gravityScale.
            ChangeWeapon(false, 0);


            // AddTo binds the trigger subscription to the rig's GameObject, so it ends when that
            // object is destroyed.
            hingeCol.gameObject.AddComponent<UniRx.Triggers.ObservableTrigger2DTrigger>().OnTriggerEnter2DAsObservable().Subscribe((x) => OnTriggerEnter2D(x))
                .AddTo(GameObject);



            inputBufferQ = new Queue<InputBuffer>();
            // Registers PlayerDataChange for InputBuffer events named OnChange under InstanceId,
            // the key Dispose unsubscribes with.
            Game.DelegateComponent.Sub<InputBuffer>(InstanceId, PlayerDataChange, "OnChange");

        }

        private void OnTriggerEnter2D(Collider2D col)
        {
        }
        public void OnGameLose()
        {
            foreach (var weaponEt in weaponEtList)
            {
                weaponEt.OnDead();
            }
            // The hinge object carries both the collider and the line, so hiding it removes both
            // from view.
            hinge.gameObject.SetActive(false);

        }
        public void OnGameStart()
        {
            // Reapplies the anchor state without swapping, giving the free weapon the configured
            // gravityScale.
            ChangeWeapon(false, data.gravityScale);
        }

        public void FixedUpdate()
        {
            CurWeapon.Follow();
            for (int i = 0; i < weaponEtList.Count; i++)
            {
                PlayerWeaponEt weaponEt = weaponEtList[i];
                weaponEt.ChangeDistance(data.distance);
                if (i != curIndex)
                {
                    var dir = weaponEt.GameObject.transform.position - weaponEtList[curIndex].GameObject.transform.position;
                    // Acts only when the free weapon is within 1 unit horizontally of the anchor,
                    // that is nearly stacked. Below the anchor it is pushed along dir, away from
                    // it; above, it is pushed sideways opposite the sign of dir.x. Example: anchor
                    // (0,0), weapon (0.4,2) gives dir (0.4,2) and a force of (-1,0).
                    if (Mathf.Abs(dir.x) < 1f)
                    {
                        if (dir.y < 0)
                        {
                            weaponEt.AddForce(dir.normalized);
                        }
                        else
                        {
                            // When dir.x is exactly 0 there is no side to choose, so +x is used
                            // instead of a zero vector, which would normalize to zero and add no
                            // force.
                            weaponEt.AddForce(new Vector2((-dir.x == 0 ? 1f : -dir.x), 0).normalized);
                        }
                    }
                    // The offset, the vector from anchor to free weapon, is published only while
                    // the game process is EGameProcess.Game.
                    if (Game.Scene.GetComponent<GameProcessComponent>().gameProcess == EGameProcess.Game)
                    {
                        cameraOffsetData.offset = dir;
                        Game.DelegateComponent.Fire(cameraOffsetData, "OnChange");
                    }
                }
            }

        }
        private const float shakeOffet = 0.2f;
        public void LateUpdate()
        {
            // Rebuilds the hinge between the two weapon transforms each frame while hingeCol tests
            // true.
            if (hingeCol)
            {
                var weaponBias = weapon2.position - weapon1.position;
                var distance = weaponBias.magnitude;
                hinge.position = (weapon1.position + weapon2.position) / 2;
                mMan.position = (weapon1.position + weapon2.position) / 2;
                // Width is the weapon distance less 3, height 0.8. Example: weapons at (0,0) and
                // (6,0) give distance 6, size (3, 0.8), and hinge and mMan at (3,0).
                hingeCol.size = new Vector2(distance - 3, 0.8f);
                cachePosition[0] = weapon1.position;
                cachePosition[1] = (weapon1.position + weapon2.position) / 2;
                cachePosition[2] = weapon2.position;
                this.lineRenderer.SetPositions(cachePosition);
                Random.Range(-shakeOffet, shakeOffet);
                // A new value from 4.5 to 5.5 is drawn every frame for RandomRanngeColor, so the
                // line color changes each frame.
                var offset = Random.Range(4.5f, 5.5f);
                lineRenderMat.SetColor("_HdrColor", ColorHelper.RandomRanngeColor(0.5f, 1, offset));
                // The signed angle from +x to the line between the weapons; the direction is
                // flipped by parity of curIndex so that the hinge faces the same way after a swap.
                if (curIndex % 2 == 0)
                {
                    float ang = Vector2.SignedAngle(Vector2.right, -weaponBias.normalized);
                    hingeCol.transform.rotation = Quaternion.AngleAxis(ang,
                        new Vector3(0f, 0f, 1f));
                }
                else
                {
                    float ang = Vector2.SignedAngle(Vector2.right, weaponBias.normalized);
                    hingeCol.transform.rotation = Quaternion.AngleAxis(ang,
                        new Vector3(0f, 0f, 1f));
                }
            }
            // Pressing P calls GameEnd(true) on the GameProcessComponent.
            if (Input.GetKeyDown(KeyCode.P))
            {
                Game.Scene.GetComponent<GameProcessComponent>().GameEnd(true);
                return;
            }
        }


        public void PlayerDataChange(InputBuffer dt)
        {
            // Only a clicked buffer starts a shot, and only while bChangeWeaponLock is clear;
            // FireWeapon is started without awaiting, so this returns at once.
            if (dt.isClicked && !bChangeWeaponLock)
            {
                Game.DelegateComponent.FireAction("OnFireWeapon");
                FireWeapon(3000).Coroutine();
            }
        }
        /// <summary>
        /// Counts the shot in level stats when a PlayerEt exists, takes the lock, arms the timeout,
        /// then freezes every weapon as Kinematic with zero gravity and launches each free weapon
        /// with OnFireFirst along the direction from the anchor to it.
        /// </summary>
        private async ETVoid FireWeapon(int millionSec)
        {
            if (Game.UnitComponent.GetEntity<PlayerEt>(out var player))
            {
                player.thislevelEventStats.fireAmount++;
            }
            bfiring = true;
            bChangeWeaponLock = true;

            // 100 ms plus half of millionSec; the 3000 from PlayerDataChange gives 100 + 1500 =
            // 1600 ms.
            var timeoutMillionSec = 100 + Mathf.FloorToInt(millionSec / 2);
            // Disposing the previous shot's timer keeps it from marking this shot as touched.
            this.fireTimeout?.Dispose();
            fireTimeout = Observable.Timer(System.TimeSpan.FromMilliseconds(timeoutMillionSec)).Subscribe((x) =>
            { bAnyWeaponTouched = true; }).AddTo(this.GameObject);
            bAnyWeaponTouched = false;
            bfireWeaponTouched = false;

            for (int i = 0; i < weaponEtList.Count; i++)
            {
                PlayerWeaponEt weaponEt = weaponEtList[i];
                if (weaponEt)
                {
                    // Velocity is written only to non-Static bodies; the anchor is Static until
                    // this loop makes it Kinematic.
                    if (weaponEt.rb.bodyType != RigidbodyType2D.Static)
                    {
                        weaponEt.rb.velocity = Vector2.zero;
                    }
                    weaponEt.SetGravityScale(0, RigidbodyType2D.Kinematic);
                    if (i != curIndex)
                    {
                        var dir = weaponEt.GameObject.transform.position - weaponEtList[curIndex].GameObject.transform.position;
                        weaponEt.OnFireFirst(dir.normalized);
                    }
                }

            }
            var playerEt = Game.UnitComponent.GetEntity<PlayerEt>();

            // Polls once per frame while the entity tests true. Frames are skipped until
            // bAnyWeaponTouched is set; an untouched fire weapon then counts as a miss, settled by
            // awaiting OnFirehited(false) before the loop exits.
            while (this)
            {
                await UniRx.Async.UniTask.DelayFrame(1);
                if (!bAnyWeaponTouched)
                {
                    continue;
                }
                if (!bfireWeaponTouched)
                {
                    await OnFirehited(false);//检查是否3秒钟超时，此时应该结算
                    break;
                }
                else
                {
                    break;
                }
            }

        }

        /// <summary>
        /// Measured from lastHitTime: within 0.15 s nothing changes. A hit records the time; a miss
        /// soon after a star hit records it and is forgiven; a miss more than 1.2 s after the last
        /// hit resets comboCount and sets lastHitTime to 0; any other miss records the time.
        /// Example: last hit 10.0, miss at 11.5, gap 1.5, so the combo resets.
        /// </summary>
        public void OnWeaponBack(bool ishited = true, bool hitstar = false)
        {
            var timeOffset = Time.realtimeSinceStartup - lastHitTime;
            // Marks hitStarRecently for one second, restarting the timer on each star hit; this
            // runs before the 0.15 s check, so even an ignored return records the star.
            if (hitstar)
            {
                hitStarRecently = true;
                hitStarTimer?.Dispose();
                hitStarTimer = Observable.Timer(System.TimeSpan.FromSeconds(1)).Subscribe((_) =>
                    {
                        hitStarRecently = false;
                    }).AddTo(this.GameObject);
            }
            if (timeOffset < 0.15f)
            {
                return;
            }
            else if (ishited)
            {
                Log.TestBlue($"打中了");
                lastHitTime = Time.realtimeSinceStartup;
            }
            else if (hitStarRecently)
            {
                lastHitTime = Time.realtimeSinceStartup;
                hitStarRecently = false;
                Log.TestBlue($"没打中砖块但打中了星星,不扣");
            }
            else if (timeOffset > 1.2f)
            {
                Log.TestBlue($"没打中,而且要扣");
                var player = Game.UnitComponent.GetEntity<PlayerEt>();
                if (player)
                {
                    player.playerUnitDt.comboCount = 0;
                }
                lastHitTime = 0;
            }
            else
            {
                lastHitTime = Time.realtimeSinceStartup;
            }

        }

        /// <summary>
        /// Setting bAnyWeaponTouched releases the wait in FireWeapon. timeOffset is taken before
        /// lastHitTime is updated, so a hit within 2 s of the previous one grows the combo, raises
        /// maxComboCount when exceeded and shows the combo as quick; a slower hit shows the
        /// unchanged combo as not quick.
        /// </summary>
        public async ETVoid OnWeaponHitProp(bool isFar = false)
        {
            if (!this)
            {
                return;
            }
            this.bAnyWeaponTouched = true;

            var timeOffset = Time.realtimeSinceStartup - lastHitTime;

            var player = Game.UnitComponent.GetEntity<PlayerEt>();
            if (timeOffset < 2f)
            {
                player.playerUnitDt.comboCount++;
                if (player.playerUnitDt.comboCount > player.playerUnitDt.maxComboCount)
                {
                    player.playerUnitDt.maxComboCount = player.playerUnitDt.comboCount;
                    Game.DelegateComponent.Fire(data, "OnMaxComboChange");
                }
                Game.DelegateComponent.Fire(player.playerUnitDt.comboCount, "OnQuickCombo");
                player.thislevelEventStats.highQuickCombo =
                    Mathf.Max(player.thislevelEventStats.highQuickCombo, player.playerUnitDt.comboCount);

                if (this)
                {
                    // Shown score is (comboCount - 1) * 10, floored at 0; a combo of 3 shows 20.
                    weaponEtList[curIndex]?
                        .GetComponent<PlayerWeaponViewComponent>()?
                        .ShowComboInfo(player.playerUnitDt.comboCount, Mathf.Max(0, (player.playerUnitDt.comboCount - 1) * 10), true, isFar)
                        .Coroutine();
                }

            }
            else
            {
                if (this)
                {
                    weaponEtList[curIndex]?
                        .GetComponent<PlayerWeaponViewComponent>()?
                        .ShowComboInfo(player.playerUnitDt.comboCount, Mathf.Max(0, (player.playerUnitDt.comboCount - 1) * 10), false, isFar)
                        .Coroutine();
                }

            }
            Game.Scene.GetComponent<AudioComponent>().PlayHitSound(player.playerUnitDt.comboCount);
            lastHitTime = Time.realtimeSinceStartup;
            await UniRx.Async.UniTask.Delay(250);//在这等250毫秒
            // A rig disposed meanwhile has no weapons left to credit.
            if (!this)
            {
                return;
            }
            // Quick hits add max(0, comboEnergyBonus[0] + comboEnergyBonus[1] * comboCount) to
            // five counters; bonus values 1 and 2 with a combo of 3 add 7 each. comboCount is read
            // after the delay, so changes made meanwhile count.
            if (timeOffset < 2f && player.playerUnitDt.comboCount >= 1)
            {
                player.playerUnitDt.enegyCollect += Mathf.Max(0, player.levelCfg.comboEnergyBonus[0] + player.levelCfg.comboEnergyBonus[1] * (player.playerUnitDt.comboCount));
                player.playerUnitDt.levelScore += Mathf.Max(0, player.levelCfg.comboEnergyBonus[0] + player.levelCfg.comboEnergyBonus[1] * (player.playerUnitDt.comboCount));
                player.playerUnitDt.curEnegy += Mathf.Max(0, player.levelCfg.comboEnergyBonus[0] + player.levelCfg.comboEnergyBonus[1] * (player.playerUnitDt.comboCount));
                this.CurWeapon.unitData.totalComboScore += Mathf.Max(0, player.levelCfg.comboEnergyBonus[0] + player.levelCfg.comboEnergyBonus[1] * (player.playerUnitDt.comboCount));
                player.playerUnitDt.addEnergyCache += Mathf.Max(0, player.levelCfg.comboEnergyBonus[0] + player.levelCfg.comboEnergyBonus[1] * (player.playerUnitDt.comboCount));
                // For far hits the weapon refresh is left to the isFar block below, which calls it
                // in every case.
                if (!isFar)
                {
                    this.CurWeapon.OnWeaponUnitDataChange();
                }
            }
            if (isFar)
            {
                // Far hits add floor(propEnegyRatio), at least 0, to the same counters; a ratio of
                // 2.7 adds 2.
                player.playerUnitDt.enegyCollect += Mathf.Max(0, Mathf.FloorToInt(1f * player.levelCfg.propEnegyRatio));
                player.playerUnitDt.levelScore += Mathf.Max(0, Mathf.FloorToInt(1f * player.levelCfg.propEnegyRatio));
                player.playerUnitDt.curEnegy += Mathf.Max(0, Mathf.FloorToInt(1f * player.levelCfg.propEnegyRatio));
                this.CurWeapon.unitData.totalComboScore += Mathf.Max(0, Mathf.FloorToInt(1f * player.levelCfg.propEnegyRatio));
                player.playerUnitDt.addEnergyCache += Mathf.Max(0, Mathf.FloorToInt(1f * player.levelCfg.propEnegyRatio));
                this.CurWeapon.OnWeaponUnitDataChange();
                Game.DelegateComponent.FireAction("OnFarHit");
            }
            var panelGo = Game.UIComponent.Get<PlayerDataPanel>(null);
            var panel = panelGo?.GetComponent<PlayerDataPanel>();
            // addEnergyCache is reset only when the panel exists, so without it the additions keep
            // accumulating for a later animation.
            if (panel)
            {
                panel.PlayAddEnergyAnim(player.playerUnitDt.addEnergyCache);
                player.playerUnitDt.addEnergyCache = 0;
            }
        }
        /// <summary>
        /// On a hit, ChangeWeapon advances curIndex so the fired weapon becomes the Static anchor;
        /// on a miss the anchor stays. Each other weapon then runs OnFireSecond and, after the lock
        /// is released, OnFireThird against the anchor, one at a time, before OnWeaponBack updates
        /// the combo.
        /// </summary>
        public async ETTask OnFirehited(bool ishited = true)
        {
            ChangeWeapon(ishited, data.gravityScale);
            for (int i = 0; i < weaponEtList.Count; i++)
            {
                PlayerWeaponEt weaponEt = weaponEtList[i];
                if (i != curIndex)
                {
                    await weaponEt.OnFireSecond(weaponEtList[curIndex]);
                }
            }
            // Released before the third phase, so PlayerDataChange accepts a new click while
            // OnFireThird runs.
            bChangeWeaponLock = false;
            for (int i = 0; i < weaponEtList.Count; i++)
            {
                PlayerWeaponEt weaponEt = weaponEtList[i];
                if (i != curIndex)
                {
                    await weaponEt.OnFireThird(weaponEtList[curIndex]);
                }
            }
            OnWeaponBack(ishited);
            // A shot started during the third phase holds the lock and is still firing.
            if (!bChangeWeaponLock)
            {
                bfiring = false;
            }
        }

        /// <summary>
        /// Set by a star hit in OnWeaponBack; cleared by its one-second timer or by the miss it
        /// forgives.
        /// </summary>
        private bool hitStarRecently = false;
        private System.IDisposable hitStarTimer;
        /// <summary>
        /// When asked, advances curIndex with wraparound (with two weapons, 0 becomes 1 and 1
        /// becomes 0) and fires OnWeaponChange. Then every weapon is stopped; the anchor becomes
        /// Static with gravity 0 and the others get gravityScale.
        /// </summary>
        private void ChangeWeapon(bool indexIncrease, float gravityScale)
        {
            if (indexIncrease)
            {
                curIndex++;
                if (curIndex >= weaponEtList.Count)
                {
                    curIndex = 0;
                }
                Game.DelegateComponent.FireAction("OnWeaponChange");
            }

            for (int i = 0; i < weaponEtList.Count; i++)
            {
                PlayerWeaponEt weaponEt = weaponEtList[i];
                if (weaponEt)
                {
                    if (weaponEt.rb.bodyType != RigidbodyType2D.Static)
                    {
                        weaponEt.rb.velocity = Vector2.zero;
                    }
                    if (i == curIndex)
                    {
                        weaponEt.SetGravityScale(0, RigidbodyType2D.Static);
                    }
                    else
                    {
                        weaponEt.SetGravityScale(gravityScale);
                    }
                }
            }
        }
    }
}
