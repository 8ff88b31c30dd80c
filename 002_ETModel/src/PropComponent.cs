/*
 * Builds a vertical level out of prefab fragments and randomly scattered props. It tracks which
 * props are still in play and which were assigned through Last, and draws link-line sprites
 * between consecutive assigned props. The OnGameStart event runs Generate, which moves lastPos
 * downward one piece at a time, then adds star backgrounds and stars and reports the prop count.
 * FixedUpdate then ticks, hides or destroys props depending on where they sit relative to the
 * player's weapon, and Update lays out the lines. RemoveProp plays an effect, drops a prop from
 * both sets and trims the oldest line. OnGameEnd destroys every spawned object and empties the
 * collections, so Awake must have created them first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ETModel.Common;
using UniRx;
using UniRx.Async;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

namespace ETModel
{
    public class PropComponent : EtComponent
    {
        /// <summary>
        /// Holds the eight fragment-slot arrays from the level config in order; Generate refills it
        /// and drains one array per piece.
        /// </summary>
        private Queue<int[]> levelIntArrQ = new Queue<int[]>(8);

        /// <summary>
        /// Link-line sprites in creation order; UpdateLineListPosition lays the nth sprite between
        /// the nth and (n+1)th props of propPLastSet.
        /// </summary>
        public LinkedList<SpriteRenderer> lineList;
        /// <summary>
        /// Placed props not yet assigned to Last; FixedUpdate ticks or culls them, and its size
        /// becomes the target combo count.
        /// </summary>
        public HashSet<PropPBase> propPSet ;
        /// <summary>
        /// Props assigned to Last, in arrival order; the order matters because consecutive pairs
        /// define the link lines.
        /// </summary>
        public LinkedList<PropPBase> propPLastSet;
        /// <summary>
        /// Spawned level pieces keyed by a y coordinate; sorted ascending once generation ends, so
        /// the deepest piece comes first.
        /// </summary>
        public List<(float yCoord, GameObject gameObject)> fragSet;
        public HashSet<Stars> starSet;
        public HashSet<GameObject> starBgSet;
        /// <summary>
        /// Generation cursor: starts at the weapon's position with x forced to 0 and moves down as
        /// each piece is placed; its final y becomes endPosYCoord and bounds star placement.
        /// </summary>
        public Vector2 lastPos;
        [SerializeField] private PropPBase _last;//上一个道具，这里包含进入道具大脑

        /// <summary>
        /// Write-only, and a null value is ignored. If a GameProcessComponent exists and is not in
        /// the Game state, the value is dropped and _last is cleared. Otherwise the prop leaves
        /// propPSet, gets OnRemoveFromLast, becomes _last and is appended to propPLastSet.
        /// </summary>
        public PropPBase Last
        {
            set
            {
                if (value)
                {
                    var component = Game.Scene.GetComponent<GameProcessComponent>();
                    if (component && component.gameProcess != EGameProcess.Game)
                    {
                        _last = null;
                        return;
                    }
                    
                    propPSet.Remove(value);
                    value.OnRemoveFromLast();
                    _last = value;
                    propPLastSet.AddLast(value);
                    
                    // A line needs two endpoints, so the first prop adds none and each later one
                    // adds one: three props give two lines, one per consecutive pair.
                    if (propPLastSet.Count > 1)
                    {
                        AddNewLineToList(value).Coroutine();
                    }
                }
            }
        }

     
        /// <summary>
        /// OnGameEnd must run before the fields are nulled, because its closing Clear calls on
        /// starSet, starBgSet, removeCache and lineList are not null-guarded.
        /// </summary>
        public override void Dispose()
        {
            Game.DelegateComponent?.UnSubAll(InstanceId);
            OnGameEnd();
            starSet = null;
            levelIntArrQ = null;
            propPSet = null;
            fragSet = null;
            _last = null;
            removeCache = null;
            base.Dispose();
        }

        /// <summary>
        /// Creates every collection before subscribing, since the handlers iterate them; OnGameEnd
        /// runs on the OnBeforeGameEnd event.
        /// </summary>
        public void Awake()
        {
            propPSet = new HashSet<PropPBase>();
            fragSet = new List<(float yCoord, GameObject gameObject)>();
            starSet = new HashSet<Stars>();
            starBgSet = new HashSet<GameObject>();
            propPLastSet = new LinkedList<PropPBase>();
            removeCache = new Queue<PropPBase>();
            lineList = new LinkedList<SpriteRenderer>();
            Game.DelegateComponent.SubAcion(InstanceId, OnGameStart,"OnGameStart");
            Game.DelegateComponent.SubAcion(InstanceId, OnGameEnd,"OnBeforeGameEnd");
            Game.DelegateComponent.SubAcion(InstanceId, OnBeforeWinOrLose,"OnBeforeWinOrLose");
        }

        /// <summary>
        /// Works only in the Game state, with a player unit present and isCloseFarProp on; for
        /// levels below 4 that flag stays off for the first four seconds, so nothing is ticked
        /// then.
        /// </summary>
        public void FixedUpdate()
        {
            if (Game.Scene.GetComponent<GameProcessComponent>().gameProcess != EGameProcess.Game)
            {
                return;
            }
            var playerUnitEt = Game.UnitComponent.GetEntity<PlayerUnitEt>();
            if (!playerUnitEt)
            {
                return;
            }

            if (!isCloseFarProp)
            {
                return;
            }
            
            
            // Every prop in propPLastSet is ticked regardless of its distance from the weapon.
            foreach (var propPBase in propPLastSet)
            {
                if (propPBase)
                {
                    propPBase.OnFixedUpdate();
                }
            }
 
            foreach (var propPBase in propPSet)
            {
                if (propPBase)
                {
                    // Offset from the current weapon; a positive y means the prop is above it.
                    var relativePos = propPBase.gameObject.transform.position - playerUnitEt.CurWeapon.GameObject.transform.position;
                    // A prop more than 60 units above the weapon is queued for destruction. One
                    // more than 120 below has its parent deactivated and is skipped; anything in
                    // between is reactivated and ticked. Example: weapon at -200 and prop at -330
                    // give -130, so the prop is hidden.
                    if (relativePos.y > 60)
                    {
                        removeCache.Enqueue(propPBase);
                        continue;
                    }

                    if (relativePos.y < -120f)
                    {
                        propPBase.transform.parent.gameObject.SetActive(false);
                        continue;
                    }
                    propPBase.transform.parent.gameObject.SetActive(true);
                    propPBase.OnFixedUpdate();
                }
            }

            // Removal waits until the loop ends because changing a HashSet during enumeration
            // throws InvalidOperationException; the prop's parent object is what gets destroyed.
            while (removeCache.Count >0)
            {
                var item = removeCache.Dequeue();
                propPSet.Remove(item);
                Game.Destroy(item.transform.parent.gameObject);
            }
        }

        private void Update()
        {
            // Lines are relaid every frame while canDrawLink holds, so they follow moving props.
            if (canDrawLink)
            {
                UpdateLineListPosition();    
            }
        }

        /// <summary>
        /// Hides the parents of props still in propPSet; props in propPLastSet and their lines are
        /// left visible.
        /// </summary>
        private void OnBeforeWinOrLose()
        {
            if (propPSet != null)
            {
                foreach (var propPBase in propPSet)
                {
                    if (propPBase)
                    {
                        propPBase.transform.parent.gameObject.SetActive(false);
                    }
                }
            }
        }

        private void OnGameEnd()
        {
            // Clearing canDrawLink first also makes a link line still loading in AddNewLineToList
            // destroy itself when it arrives.
            canDrawLink = false;
            if (propPLastSet != null)
            {
                foreach (var propPBase in propPLastSet)
                {
                    if (propPBase)
                    {
                        Game.Destroy(propPBase.transform.parent.gameObject);
                    }
                }   
            }
            
            if (lineList != null)
            {
                foreach (var spriteRenderer in lineList)
                {
                    if (spriteRenderer)
                    {
                        Game.Destroy(spriteRenderer.gameObject);
                    }
                }
            }

            if (fragSet!=null)
            {
                foreach (var frag in fragSet)
                {
                    if (frag.gameObject)
                    {
                        Game.Destroy(frag.gameObject);
                    }
                }
            }

            if (levelForTest)
            {
                Game.Destroy(levelForTest);
                
            }
            
            // Uncollected props and stars go through Game.DestroyUnityObject, while the other
            // objects use Game.Destroy.
            if (propPSet != null)
            {
                foreach (var propPBase in propPSet)
                {
                    if (propPBase)
                    {
                        Game.DestroyUnityObject(propPBase.transform.parent.gameObject);
                    }
                }    
            }
            
            if (starSet != null)
            {
                foreach (var star in starSet)
                {
                    if (star)
                    {
                        Game.DestroyUnityObject(star.gameObject);
                    }
                }
            }
            
            if (starBgSet != null)
            {
                foreach (var bg in starBgSet)
                {
                    if (bg)
                    {
                        Game.Destroy(bg.gameObject);
                    }
                }
            }
            
            // Collections are emptied, not replaced, so a later OnGameStart can reuse them.
            _last = null;
            propPSet?.Clear();
            propPLastSet?.Clear();
            levelForTest = null;
            fragSet?.Clear();
            starSet.Clear();
            starBgSet.Clear();
            removeCache.Clear();
            lineList.Clear();
        }


        private void OnGameStart()
        {
            // Below level 4 the far-prop handling stays off for four seconds. AddTo ties the timer
            // subscription to this component's GameObject, so it is disposed if that object is
            // destroyed first.
            if (Game.UnitComponent.GetEntity<PlayerEt>(out var playerEt))
            {
                if (playerEt.playerDt.levelThis < 4)
                {
                    isCloseFarProp = false;
                    Observable.Timer(TimeSpan.FromSeconds(4)).Subscribe(_ =>
                    {
                        isCloseFarProp = true;
                    }).AddTo(GameObject);

                }
                else
                {
                    isCloseFarProp = true;
                }
            }
            Log.DebugRed("PropComponent::OnGameStart");
            //首次加载关卡
            var levelCfg = Game.UnitComponent.GetEntity<PlayerEt>().levelCfg;
            if (levelCfg!=null)
            {
                // Generate is started without awaiting, so canDrawLink becomes true while the
                // level is still loading.
                Generate(levelCfg).Coroutine();
            }
            else
            {
                Log.Error("无法找到关卡对应的配置文件");
            }

            canDrawLink = true;
            
        }

        /// <summary>
        /// Gates FixedUpdate; set only by OnGameStart.
        /// </summary>
        private bool isCloseFarProp;
        /// <summary>
        /// Holds props to destroy until FixedUpdate has finished enumerating propPSet.
        /// </summary>
        private Queue<PropPBase> removeCache;
        /// <summary>
        /// True from OnGameStart until OnGameEnd; drives line layout in Update and decides whether
        /// a late-loading line is kept.
        /// </summary>
        private bool canDrawLink;
        public GameObject levelForTest = null; //用来显示关卡预览的


        /// <summary>
        /// Builds the level from cfg: a side background, then one piece per fragment slot moving
        /// lastPos downward, then star backgrounds and stars across the covered height. It finishes
        /// by firing OnSetTargetComboCount. Every step is awaited in order, since each piece starts
        /// where the previous one left lastPos.
        /// </summary>
        public async ETVoid Generate(LevelConfig cfg)
        {
            //底部
            var bgHandle = Game.AAComponent.Instantiate("Assets/Prefabs/LevelFragment/Bg/SideBg.prefab");
            var bg = await bgHandle.ToEtTask();
            // Keyed at y 10, so after the ascending sort it follows every piece keyed below 10.
            fragSet.Add((10, bg));

            // Clearing first stops a second Generate call from inheriting leftover slots.
            levelIntArrQ.Clear();
            levelIntArrQ.Enqueue(cfg.fragment_1);
            levelIntArrQ.Enqueue(cfg.fragment_2);
            levelIntArrQ.Enqueue(cfg.fragment_3);
            levelIntArrQ.Enqueue(cfg.fragment_4);
            levelIntArrQ.Enqueue(cfg.fragment_5);
            levelIntArrQ.Enqueue(cfg.fragment_6);
            levelIntArrQ.Enqueue(cfg.fragment_7);
            levelIntArrQ.Enqueue(cfg.fragment_8);
            lastPos = PlayerUnitEt.instance.CurWeapon.GameObject.transform.position;
            lastPos.x = 0;
            Log.TestBlue($"Last pos {lastPos}");

            var pl = Game.UnitComponent.GetEntity<PlayerEt>();
            if (pl)
            {
                while (levelIntArrQ.Count > 0)
                {
                    await GenerateFragment(levelIntArrQ.Dequeue());
                }
                await GenerateStarBg();
                // Pieces are pushed as they finish loading; this sort puts them in ascending y
                // order, deepest first.
                fragSet = fragSet.OrderBy(x => x.yCoord).ToList();
                pl.playerUnitDt.endPosYCoord = lastPos.y;
                Log.DebugRed($"last pos y coord:{lastPos.y}");
                
                // One star per 100 units of depth, rounded up: ending at y -450 gives 5 stars.
                var starCount = Mathf.CeilToInt(Mathf.Abs(lastPos.y) / 100f);
                Log.DebugRed($"{starCount} 个星星");
                for (var i = 0; i < starCount; i++)
                {
                    // The first candidate is i * 100 - 50 plus a jitter from -40 to 39. While it
                    // lies outside the band from lastPos.y + 15 to -15, up to 5 retries draw i *
                    // -100 - 50 plus jitter, waiting one frame each. After the fifth retry the
                    // last candidate is used. Example: i = 0 may give -11, which is above -15, so
                    // a retry draws around -50.
                    var modifyCoordY = i * 100 - 50 + UnityEngine.Random.Range(-40, 40);
                    const int maxErrorCount = 5;
                    var retryCount = 0;
                    while (retryCount < maxErrorCount && (modifyCoordY < lastPos.y + 15 || modifyCoordY > -15))
                    {
                        
                        retryCount++;
                        modifyCoordY = i * -100 - 50 + UnityEngine.Random.Range(-40, 40);
                        await UniTask.DelayFrame(1);
                    }

                    var starPos = new Vector3(UnityEngine.Random.Range(-38f, 38f),
                        modifyCoordY, 250);
                    var star = await Game.AAComponent
                        .Instantiate("Item_Star", starPos, Quaternion.identity).ToEtTask();
                    starSet.Add(star.GetComponent<Stars>());
                }
                // The combo target is fired after a ten-frame wait and counts whatever propPSet
                // holds at that moment.
                await UniTask.DelayFrame(10);
                
                Game.DelegateComponent.Fire<int>(propPSet.Count,"OnSetTargetComboCount");
                Log.Error($"propSetCount: {propPSet.Count}；lastPos :{Mathf.Abs(lastPos.y)}; divide : {pl.playerUnitDt.propCount}");
            }

            // Lays star background tiles 192 units apart, going down from y -252, until they cover
            // lastPos.y - 60. Example: lastPos.y -500 gives height 560 and bgCount 2, so three
            // tiles at -252, -444 and -636. The odd-index tile (-444) is flipped vertically.
            async ETTask GenerateStarBg()
            {
                var height = Mathf.Abs(lastPos.y - 60f);
                var bgCount = Mathf.FloorToInt(height / 192f);
                Log.DebugRed($"{height} : 需要生成{bgCount}个背景");
                for (var i = 0; i < bgCount + 1; i++)
                {
                    var pos = new Vector2(0, -(i + 2) * 192f + 132f);
                    var starBg = await Game.AAComponent.Instantiate("StarBg", pos, Quaternion.identity).ToEtTask();
                    if (i % 2 != 0)
                    {
                        starBg.transform.localScale = new Vector3(1.5f, -1.5f, 1);
                    }
                    starBgSet.Add(starBg);
                }
            }

            // Picks a random entry of the slot array. A negative value scatters that many random
            // props, a positive one places a config fragment of that type id, and 0 leaves the
            // slot empty. Errors are logged so the remaining slots still run.
            async ETTask GenerateFragment(int[] indexArr)
            {
                try
                {
                    var fragmentTypeIndex = indexArr[UnityEngine.Random.Range(0, indexArr.Length)];
                    if (fragmentTypeIndex < 0)
                    {
                        await GenerateRandomly(fragmentTypeIndex);
                        await UniTask.DelayFrame(1);
                    }
                    else if (fragmentTypeIndex != 0)
                    {
                        await GenerateSingleFragment(fragmentTypeIndex);
                        await UniTask.DelayFrame(1);
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e.Message);
                }
            }
        
            // Picks at random one LevelFragmentConfig whose fragTypeId matches and instantiates
            // its prefab at lastPos.y. It registers every PropP inside, destroys the prefab's "_l"
            // and "_r" children, and moves lastPos down by the config's height.
            async ETTask GenerateSingleFragment(int fragmentTypeindex)
            {
                try
                {
                    if (Game.UnitComponent.GetEntity<PlayerEt>()) {
                        var configComponent = Game.Scene.GetComponent<ConfigComponent>();
                        var configs = configComponent.GetAll<LevelFragmentConfig>()
                            .Where(x => (x as LevelFragmentConfig).fragTypeId == fragmentTypeindex).ToArray();
                        if (configs == null || configs.Length == 0)
                        {
                            Log.Error($"无法找到fragmentTypeindex为: {fragmentTypeindex} 对应的配置");
                        }

                        var configIndex = UnityEngine.Random.Range(0, configs.Length);

                        var cfgItem = configs[configIndex] as LevelFragmentConfig;
                        var startPos = new Vector2(0, lastPos.y);
                        var handle = Game.AAComponent.Instantiate("Assets/Prefabs/LevelFragment/"+cfgItem.prefabShortPath+".prefab", startPos,Quaternion.identity);
                        var gameObject = await handle.ToEtTask();
                        var propPBases = gameObject.transform.GetComponentsInChildren<PropP>();
                        foreach (var propPBase in propPBases)
                        {
                            propPSet.Add(propPBase);
                        }
                        //去掉边缘遮罩，用自己的
                        var edgeTransform = gameObject.transform.Find("_l");
                        if (edgeTransform)
                        {
                            Game.Destroy(edgeTransform.gameObject);
                        }
                        edgeTransform = gameObject.transform.Find("_r");
                        if (edgeTransform)
                        {
                            Game.Destroy(edgeTransform.gameObject);
                        }
                        // Height comes from the config's y coordinates, not from the prefab: a
                        // piece from 0 to -80 moves lastPos down by 80.
                        var height = Mathf.Abs(cfgItem.YCoordEndPos - cfgItem.YCoordStartPos);
                        
                        var cameraBound = Game.UnitComponent.GetEntity<CameraBoundEt>();

                        // AddNewCol gets the piece's top y doubled, read before lastPos moves.
                        cameraBound.AddNewCol(80, lastPos.y * 2);
                        lastPos -= new Vector2(0, height);
                        // The stored key is the piece's bottom y.
                        fragSet.Add((lastPos.y, gameObject));

                        cfgItem = null;
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e.Message);
                }
            }

            // Scatters props for a negative slot value. It steps |count| positions below lastPos
            // and puts a prop at each. Every position except the last also gets a mirrored copy
            // below the final position. All of these sit under one new parent, which is keyed in
            // fragSet by the deepest mirror point; that point also becomes the new lastPos.
            async ETTask GenerateRandomly(int count)
            {
                try
                {
                    const string propPrefabDir = "Assets/Prefabs/Prop";
                    count = Mathf.Abs(count);
                    var parent = new GameObject($"frag : {count}");
                    var posList = new List<Vector2>();
                    // Steps are taken on a copy, so lastPos stays put until the first mirror point
                    // is known.
                    var tempLastPos = lastPos;
                    for (var i = 0; i < count; i++)
                    {
                        // AddRandomPos can reject a step, so posList may end up shorter than
                        // count.
                        AddRandomPos(ref tempLastPos, posList);
                    }

                    var handles = new List<AsyncOperationHandle>();
                    for (var i = 0; i < posList.Count; i++)
                    {
                        var pos = posList[i];
                        // Draws 0 to 99 and maps it to a prefab folder through descending
                        // thresholds in edgeRatioArr. With thresholds 80, 60, 40, 20, 10, a roll
                        // of 70 fails the first test and passes the second, picking folder 1; a
                        // roll of 5 passes none and picks folder 5.
                        var propIndex = UnityEngine.Random.Range(0, 100);
                        var levelCfg = Game.UnitComponent.GetEntity<PlayerEt>().levelCfg;
                        if (propIndex > levelCfg.edgeRatioArr[0])
                        {
                            propIndex = 0;
                        }
                        else if (propIndex > levelCfg.edgeRatioArr[1])
                        {
                            propIndex = 1;
                        }
                        else if (propIndex > levelCfg.edgeRatioArr[2])
                        {
                            propIndex = 2;
                        }
                        else if (propIndex > levelCfg.edgeRatioArr[3])
                        {
                            propIndex = 3;
                        }
                        else if (propIndex > levelCfg.edgeRatioArr[4])
                        {
                            propIndex = 4;
                        }
                        else
                        {
                            propIndex = 5;
                        }

                        var handle = Game.AAComponent.Instantiate($"{propPrefabDir}/{propIndex}/ToRandom.prefab", pos, Quaternion.identity, parent.transform);
                        handles.Add(handle);
                        // The PropP is registered only when its load completes, so propPSet keeps
                        // growing until the WhenAll below.
                        handle.Completed += x =>
                        {
                            propPSet.Add(x.Result.transform.GetComponentInChildren<PropP>());
                        };

                        // Reflects the point across the horizontal line through the final stepped
                        // position, then jitters each axis by up to 1. Example: final y -100 and a
                        // point at -80 give a mirror near -120.
                        var mirrorPos = new Vector2(posList[i].x, 2f * tempLastPos.y - posList[i].y)
                                        + new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
                        // The first point is the highest, so its mirror is the deepest; that
                        // mirror becomes lastPos and the cluster's fragSet key.
                        if (i == 0)
                        {
                            var cameraBound = Game.UnitComponent.GetEntity<CameraBoundEt>();
                            lastPos = mirrorPos;
                            cameraBound.AddNewCol(80, lastPos.y * 2);
                            Log.TestBlue($"Last pos {lastPos}");
                            fragSet.Add((lastPos.y, parent));
                        }

                        // The last point lies on the reflection line, so its mirror would land on
                        // itself; it gets no copy. Each copy draws its own folder.
                        if (i != posList.Count - 1)
                        {
                            propIndex = UnityEngine.Random.Range(0, 100);
                            levelCfg = Game.UnitComponent.GetEntity<PlayerEt>().levelCfg;
                            if (propIndex > levelCfg.edgeRatioArr[0])
                            {
                                propIndex = 0;
                            }
                            else if (propIndex > levelCfg.edgeRatioArr[1])
                            {
                                propIndex = 1;
                            }
                            else if (propIndex > levelCfg.edgeRatioArr[2])
                            {
                                propIndex = 2;
                            }
                            else if (propIndex > levelCfg.edgeRatioArr[3])
                            {
                                propIndex = 3;
                            }
                            else if (propIndex > levelCfg.edgeRatioArr[4])
                            {
                                propIndex = 4;
                            }
                            else
                            {
                                propIndex = 5;
                            }

                            var mirrorHandle = Game.AAComponent.Instantiate($"{propPrefabDir}/{propIndex}/ToRandom.prefab", mirrorPos, Quaternion.identity, parent.transform);
                            handles.Add(mirrorHandle);
                            mirrorHandle.Completed += x =>
                            {
                                propPSet.Add(x.Result.transform.GetComponentInChildren<PropP>());
                            };
                        }
                    }

                    // Waits for every prop and mirror load through UnitaskEx.WhenAll before the
                    // next slot is processed.
                    await UnitaskEx.WhenAll(handles);
                }
                catch (Exception e)
                {
                    Log.Error(e.Message);
                }
            }

            // Adds one step to tempLastPos: a distance from rndDistanceRange, a direction from one
            // of four angle bands, and a random left-right flip. The step is dropped if it would
            // put |x| above 36.
            void AddRandomPos(ref Vector2 tempLastPos, List<Vector2> posList)
            {
                try
                {
                    var step = UnityEngine.Random.Range(pl.levelCfg.rndDistanceRange[0], pl.levelCfg.rndDistanceRange[1]);
                    //随机角度
                    var randomValue = UnityEngine.Random.Range(0f, 1f);
                    var angle0 = 1f - MathfHelper.Root(1f - randomValue, 5);
                    var randomSign = UnityEngine.Random.Range(0, 4);
                    float angle = 0;
                    // For angle0 between 0 and 1 the bands cover -90 to -45, -45 to 0, 0 to 45 and
                    // 45 to 90 degrees; cases 0 and 3 move outward as angle0 grows, cases 1 and 2
                    // move toward 0.
                    switch (randomSign)
                    {
                        case 0:
                            angle = -45f - 45f * angle0;
                            break;
                        case 1:
                            angle = -45f + 45f * angle0;
                            break;
                        case 2:
                            angle = 45f - 45f * angle0;
                            break;
                        case 3:
                            angle = 45f + 45f * angle0;
                            break;
                    }

                    // Angle 0 points straight down and ±90 points sideways, so y never rises: step
                    // 20 at 30 degrees gives (10, -17.3).
                    var newPosOffset = new Vector2(step * Mathf.Sin(angle * Mathf.Deg2Rad),
                        -step * Mathf.Cos(angle * Mathf.Deg2Rad));
                    // Integer Random.Range excludes its maximum, so this yields -1 or 0 and flips
                    // x half the time.
                    if (UnityEngine.Random.Range(-1, 1) < 0)//左右对称
                    {
                        newPosOffset = new Vector2(-newPosOffset.x, newPosOffset.y);
                    }

                    // A rejected step leaves tempLastPos and posList unchanged and is not retried.
                    if (Mathf.Abs((tempLastPos + newPosOffset).x) > 36)
                    {
                        return;
                    }

                    tempLastPos += newPosOffset;
                    posList.Add(tempLastPos);
                }
                catch (Exception e)
                {
                    Log.Error(e.Message);
                }
            }

            // Places one star at a random rotation, drawing positions from GetStarPos. A draw
            // conflicts if it is within starStarDistance of a star in starsArr, or within
            // starPropDistance of a prop in propPSet. Props are only checked once the star test
            // passes. The loop continues while the latest draw conflicts or fewer than eight draws
            // have been made, and the last draw is used.
            async ETTask SpawnStar(Stars[] starsArr)
            {
                var playerEt = Game.UnitComponent.GetEntity<PlayerEt>();
                if (playerEt)
                {
                    var commonCfg = playerEt.commonCfg;
                    var isConfilic = true;
                    var testTime = 0;
                    var starPos = Vector2.zero;
                    var rot = Quaternion.Euler(0,0,UnityEngine.Random.Range(0,360));

                    while (isConfilic || testTime < 8)
                    {
                        testTime++;
                        isConfilic = false;
                        starPos = GetStarPos();
                        
                        foreach (var f in starsArr)
                        {
                            var vec = (Vector2)f.gameObject.transform.position - starPos;
                            if (vec.magnitude < commonCfg.starStarDistance)
                            {
                                isConfilic = true;
                                break;
                            }
                        }

                        if (!isConfilic)
                        {
                            foreach (var p in propPSet)
                            {
                                if (p)
                                {
                                    var v = (Vector2) p.gameObject.transform.position - starPos;
                                    if (v.magnitude < commonCfg.starPropDistance)
                                    {
                                        isConfilic = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    var star = await Game.AAComponent.Instantiate("Item_Star", starPos,rot).ToEtTask();
                    starSet.Add(star.GetComponent<Stars>());
                }
            }

            // Random x within levelWidth minus 2 units of margin on each side, and random y
            // between lastPos.y and 0; throws when no PlayerEt exists.
            Vector2 GetStarPos()
            {
                var playerEt = Game.UnitComponent.GetEntity<PlayerEt>();
                if (playerEt)
                {
                    //范围为生成初的右方的星星范围以上的部分的 x 和 y
                    var commonCfg = playerEt.commonCfg;
                    var posY = UnityEngine.Random.Range(lastPos.y, 0);

                    return new Vector2(UnityEngine.Random.Range(-commonCfg.levelWidth/2+2, commonCfg.levelWidth/2-2), posY);
                }
                else
                {
                    throw new Exception("无player");
                }
            }
        }

        /// <summary>
        /// 添加新的连线到列表
        /// </summary>
        /// <param name="prop"></param>
        private async ETVoid AddNewLineToList(PropPBase prop)
        {
            // The "LinkLine" sprite hangs under this component's object; Update lays it out
            // between the last two collected props.
            var line = await Game.AAComponent.Instantiate("LinkLine", GameObject.transform).ToEtTask();
            // A round that ended while the line loaded gets no line.
            if (!canDrawLink)
            {
                Game.Destroy(line);
                return;
            }
            // Appending keeps lineList in step with the consecutive pairs of propPLastSet.
            lineList.AddLast(line.GetComponent<SpriteRenderer>());
        }

        /// <summary>
        /// Lays each sprite in lineList over the matching consecutive pair of propPLastSet, walking
        /// both lists together and stopping when either runs out.
        /// </summary>
        private void UpdateLineListPosition()
        {
            // Anchors the sprite at p1's followItem, sets its width to the distance to p2's
            // followItem with height fixed at 1.28, and rotates it toward p2.
            void UpdateSingle(SpriteRenderer renderer,PropPBase p1,PropPBase p2)
            {
                renderer.transform.position = p1.followItem.transform.position;
                var dist = p2.followItem.transform.position - p1.followItem.transform.position;
                var d = dist.magnitude;
                renderer.size = new Vector2(d, 1.28f);
                // Vector2.Angle is unsigned (0 to 180), so downward directions are mapped into 180
                // to 360: (0, -1) gives 90, which becomes 270.
                var angle = Vector2.Angle(dist.normalized, Vector2.right);
                //如果向量的Y值小于0说明旋转超过了180度
                if (dist.normalized.y < 0)
                {
                    angle = 360 - angle;
                }
                renderer.transform.rotation = Quaternion.Euler(0, 0, angle);
            }

            if (lineList.Count > 0 && propPLastSet.Count > 1)
            {
                int i = 0;
                var current = lineList.First;
                var curPropPBase = propPLastSet.First;
                var nextPropPBase = curPropPBase.Next;
                // Line k joins props k and k+1; lines beyond the available pairs keep their last
                // layout.
                while (i < lineList.Count)
                {
                    if (current == null || curPropPBase == null || nextPropPBase == null)
                    {
                        return;
                    }
                    i++;
                    UpdateSingle(current.Value, curPropPBase.Value,nextPropPBase.Value);
                    current = current.Next;
                    curPropPBase = curPropPBase.Next;
                    nextPropPBase = nextPropPBase.Next;
                }
            }
        }

        /// <summary>
        /// Spawns a particle effect at the prop under this component's object. Only after it loads
        /// does it play the sound, tint the effect and remove the prop, so the prop stays
        /// registered until then.
        /// </summary>
        public void RemoveProp(PropPBase prop)
        {
            Game.AAComponent.Instantiate("Particle_ColorExplodeInBlackHole",prop.gameObject.transform.position, Quaternion.identity, GameObject.transform)
                .Completed += x =>
            {
                if (Game.Scene.GetComponent<AudioComponent>(out var ac)
                    && Game.UnitComponent.GetEntity<DiedAreaEt>(out var diedAreaEt)
                    && Game.UnitComponent.GetEntity<PlayerUnitEt>(out var playerUnitEt))
                {
                    // Volume depends on the distance d between the weapon and the DiedAreaEt:
                    // min(1, sqrt((45 - d) / 45)). It plays only when d < 45 and volume > 0.1,
                    // which means d below about 44.55. Example: d = 20 gives about 0.75.
                    var distance = ((Vector2)(playerUnitEt.CurWeapon.GameObject.transform.position -
                                    diedAreaEt.GameObject.transform.position)).magnitude;
                    if (45-distance > 0)
                    {
                        var volume = Mathf.Min(1, Mathf.Sqrt((45-distance)/45));
                        if (volume > 0.1f)
                        {
                            ac.TryPlay("BlackHoleHit",true,1,volume);
                        }
                    }
                    
                }
                //修改颜色，缩放到与黑洞大小一样
                var particle = x.Result;
                if (particle)
                {
                    var ps = particle.GetComponent<ParticleSystem>();
                    if (ps)
                    {
                        // The main particle takes the prop's mainColor at alpha 0.8, the
                        // SubParticle child the same color at 0.25, and the effect is scaled by 4.
                        var color = prop.mainColor;
                        color.a = 0.8f;
                        ps.startColor = color;    
                        
                        var sub = particle.transform.Find("SubParticle");
                        if (sub)
                        {
                            color.a = 0.25f;
                            sub.GetComponent<ParticleSystem>().startColor = color;
                        }
                        particle.gameObject.transform.localScale = new Vector3(4f,4f,1);
                        sub.gameObject.SetActive(true);
                        particle.gameObject.SetActive(true);
                    }
                }

                // Removed from both sets, since the prop may be either assigned or still in play.
                propPSet.Remove(prop);
                propPLastSet.Remove(prop); 
                Game.Destroy(prop.transform.parent.gameObject);
                
                
                if (lineList.Count > 0)
                {
                    // Keeps lines no more than one fewer than the props in propPLastSet by
                    // dropping the oldest line: three props and two lines become two props and one
                    // line after a removal.
                    if (lineList.Count>propPLastSet.Count-1)
                    {
                        var first = lineList.First;
                        if (first != null && first.Value != null)
                        {
                            Game.Destroy(first.Value.gameObject);
                        }
                        lineList.RemoveFirst();
                    }
                }
            };
        }

        /// <summary>
        /// Obsolete as an error, so any call fails to compile.
        /// </summary>
        [Obsolete("", true)]
        private void DrawLink()
        {
        }
        
        /// <summary>
        /// Loads the Bg prefab into levelForTest when a PlayerEt exists; OnGameEnd destroys it.
        /// </summary>
        public async ETTask ForTest()
        {
            if (Game.UnitComponent.GetEntity<PlayerEt>())
            {
                var levelForTestHandle = Game.AAComponent.Instantiate("Assets/Prefabs/LevelFragment/Bg/Bg.prefab");
                var levelForTest = await levelForTestHandle.ToEtTask();
                this.levelForTest = levelForTest;   
            }
        }
        
        public int counter = 100;
        /// <summary>
        /// Obsolete as an error, so nothing can call it. It spawns count Test props at random
        /// offsets from the weapon's position with x zeroed. Steps are 16 to 29, intensity is the
        /// second argument of MathfHelper.Root, and each PropP is added to propPSet when its load
        /// completes.
        /// </summary>
        [Obsolete("", true)]
        public void GenerateRandomlyTest(int count, int intensity)
        {
            lastPos = PlayerUnitEt.instance.CurWeapon.GameObject.transform.position;
            lastPos.x = 0;
            for (var i = 0; i < count; i++)
            {
                var step = UnityEngine.Random.Range(16, 30);
                //随机角度
                var randomValue = UnityEngine.Random.Range(0f, 1f);
                var angle0 = 1f - MathfHelper.Root(1f - randomValue, intensity);
                var randomSign = UnityEngine.Random.Range(0, 4);
                float angle = 0;
                switch (randomSign)
                {
                    case 0:
                        angle = -45f-45f * angle0;
                        break;
                    case 1:
                        angle = -45f+45f * angle0;
                        break;
                    case 2:
                        angle = 45f-45f * angle0;
                        break;
                    case 3:
                        angle = 45f+45f * angle0;
                        break;
                    default:
                        break;
                }
    
                var newPosOffset = new Vector2(step * Mathf.Sin(angle * Mathf.Deg2Rad),
                    -step * Mathf.Cos(angle * Mathf.Deg2Rad));
                if (UnityEngine.Random.Range(-1, 1) < 0)//左右对称
                {
                    newPosOffset = new Vector2(-newPosOffset.x, newPosOffset.y);
                }
    
                var newPos = lastPos + newPosOffset;
                Game.AAComponent.Instantiate("Assets/Prefabs/Prop/Test.prefab",newPos, Quaternion.identity).Completed+=x =>
                {
                    propPSet.Add(x.Result.gameObject.GetComponent<PropP>());
                }; 
            }
        }
        
        /// <summary>
        /// These [ObjectSystem] classes route the framework's Awake, FixedUpdate and Update calls
        /// to this component's own methods.
        /// </summary>
        [ObjectSystem]
        private class AwakeSys : AwakeSystem<PropComponent>
        {
            public override void Awake(PropComponent self)
            {
                self.Awake();
            }
        }
        
        [ObjectSystem]
        private class FixedUpdateSys : FixedUpdateSystem<PropComponent>
        {
            public override void FixedUpdate(PropComponent self)
            {
                self.FixedUpdate();
            }
        }
        
        [ObjectSystem]
        private class UpdateSys : UpdateSystem<PropComponent>
        {
            public override void Update(PropComponent self)
            {
                self.Update();
            }
        }
    }
    
}
