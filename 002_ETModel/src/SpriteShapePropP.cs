/*
 * SpriteShape-based prop that follows PropP's setup but renders through a SpriteShapeRenderer and
 * a shape controller instead of a sprite. In play, Awake caches components and Start runs
 * InitBySettings to roll rarity, reward, rotation and material. The first collision hides the UI,
 * grants the bonus and notifies the mover. Three editor buttons edit the spline: one captures
 * every point and tangent, and the other two rebuild the points from that capture, scaled or
 * offset, so repeated presses never compound.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace ETModel
{
    /// <summary>
    /// 图形道具 包含图片和碰撞器
    /// </summary>
    public class SpriteShapePropP : PropPBase
    {
        /// <summary>
        /// The shape the controller had at Awake; full replaces it in OnRemoveFromLast.
        /// </summary>
        protected SpriteShape     notFull;
        public    SpriteShape     full;
        public    Rigidbody2D     rb;
        public    PolygonCollider2D col;
        public    UnityEngine.Experimental.U2D.SpriteShapeRenderer spriteRenderer;
        /// <summary>
        /// Must be assigned before Awake, which reads its spriteShape without looking the
        /// controller up.
        /// </summary>
        public    SpriteShapeController ssc;

        [BoxGroup("奖励类型配置")]
        [GUIColor(0.5f, 1f, 1f, 1f)]
        public EItemRewardType      itemRewardType;

        [TabGroup("稀有度")]
        [PropertyTooltip("稀有度配置")]
        [GUIColor(0.5f, 1f, 1f, 1f)]
        public EItemRarityTypePair[] rarityTypeArr;

        [TabGroup("颜色")]
        [PropertyTooltip("是否随机颜色，否则根据稀有度来配色")]
        [GUIColor(0.5f, 1f, 1f, 1f)]
        public bool isRndColor;

        [TabGroup("角度")]
        [PropertyTooltip("是否随机角度,否则根据稀有度来配色")]
        [GUIColor(0.5f, 1f, 1f, 1f)]
        public bool isRndRotate;

        [TabGroup("大小")]
        [PropertyTooltip("是否随机大小")]
        [GUIColor(0.5f, 1f, 1f, 1f)]
        public bool isRndSize;

        [TabGroup("角度")]
        [PropertyTooltip("随机角度范围")]
        [GUIColor(0.5f, 1f, 1f, 1f)]
        public Vector2 rndAngleRange = new Vector2(0, 360);
        [TabGroup("稀有度")]
        [PropertyTooltip("是否使用关卡稀有度配置,是-->会根据当前关卡稀有度配置生成一个，否-->根据稀有度权重配置生成一个")]
        [GUIColor(0.5f, 1f, 1f, 1f)]
        public bool     isRndRarity;
        public Transform collidedPointCahce;

        public int  rewardAmount;
        public bool isCollided;


        /// <summary>
        /// Filled by the capture button; the left and right tangent arrays share its indexing and
        /// length.
        /// </summary>
        [BoxGroup("画图")]
        [PropertyTooltip("位置")]
        [GUIColor(0.5f, 1f, 1f, 1f)]
        public Vector2[] sscOriginPositonArr;

        [BoxGroup("画图")]
        [PropertyTooltip("左侧锚点")]
        [GUIColor(0.5f, 1f, 1f, 1f)]
        public Vector2[] sscLeftPositonArr;

        [BoxGroup("画图")]
        [PropertyTooltip("右侧锚点")]
        [GUIColor(0.5f, 1f, 1f, 1f)]
        public Vector2[] sscRightPositonArr;

        /// <summary>
        /// Per-axis multiplier applied to the captured positions and tangents.
        /// </summary>
        [BoxGroup("画图")]
        [PropertyTooltip("缩放")]
        [GUIColor(0.5f, 1f, 1f, 1f)]
        public Vector2 sscPositionScaler = Vector2.one;

        /// <summary>
        /// Added to the captured positions only.
        /// </summary>
        [BoxGroup("画图")]
        [PropertyTooltip("偏移")]
        [GUIColor(0.5f, 1f, 1f, 1f)]
        public Vector2 sscOffset = Vector2.zero;

        /// <summary>
        /// The colour comes from the material InitBySettings applied: _HdrColor for 传说 and
        /// _OutlineColor otherwise.
        /// </summary>
        public override Color mainColor
        {
            get
            {
                var      hdrMask = Color.black;
                switch (generatedRarityType)
                {
                    case EItemRarityType.传说:
                        hdrMask = spriteRenderer.material.GetColor("_HdrColor");
                        break;
                    default:
                        hdrMask = spriteRenderer.material.GetColor("_OutlineColor");
                        break;
                }
                return hdrMask;
            }
        }

        protected virtual void Awake()
        {
            spriteRenderer = GetComponent<UnityEngine.Experimental.U2D.SpriteShapeRenderer>();
            notFull        = ssc.spriteShape;
            col            = GetComponent<PolygonCollider2D>();
            rb             = GetComponent<Rigidbody2D>();
            moveType       = GetComponent<PropTranslate>();
            // If the game is not initialised, the UI references are not looked up, and Start skips
            // setup as well.
            if (!Game.isInited)
            {
                return;
            }
            canvas = transform.parent.GetComponentInChildren<Canvas>(true);
            if (canvas)
            {
                canvas.worldCamera = Game.UnitComponent.GetEntity<MainCameraEt>().camera;
                bonusAmountText    = canvas.transform.Find("mBonusAmountText")?.GetComponent<Text>();
                // moveSprite is found under the prop itself by the child name MoveSprite, while
                // the bonus text is found on the located canvas.
                moveSprite         = transform.Find("MoveSprite").GetComponent<SpriteRenderer>();
            }
        }

        protected virtual void Start()
        {
            if (!Game.isInited)
            {
                return;
            }
            InitBySettings();
        }

        /// <summary>
        /// Returns false and leaves everything as authored when there is no PlayerEt.
        /// </summary>
        public virtual bool InitBySettings()
        {
            var playerEt = Game.UnitComponent.GetEntity<PlayerEt>();
            if (playerEt)
            {
                var levelConfig = playerEt.levelCfg;
                // Both branches pick through WeightRandom; isRndRarity only controls whether the
                // weights are first taken from the level config.
                if (isRndRarity)
                {
                    // Each entry copies the level weight at the same index, so rarityWeightArr
                    // needs at least as many entries as rarityTypeArr.
                    for (int i = 0; i < this.rarityTypeArr.Length; i++)
                    {
                        this.rarityTypeArr[i].weight = levelConfig.rarityWeightArr[i];
                    }
                    generatedRarityType =  this.rarityTypeArr.WeightRandom(x => x.weight).rarityType;
                }
                else
                {
                    generatedRarityType =  this.rarityTypeArr.WeightRandom(x => x.weight).rarityType;
                }
                // The reward is the rarity's enum value times propEnegyRatio, floored; for
                // example, a value of 3 with a ratio of 0.5 gives 1.
                rewardAmount                 = Mathf.FloorToInt((int)generatedRarityType * levelConfig.propEnegyRatio);
                if (bonusAmountText)
                {
                    bonusAmountText.text = rewardAmount.ToString();
                }
                // The angle is drawn from rndAngleRange around z only and replaces any authored
                // rotation.
                if (isRndRotate)
                {
                    float val = Random.Range(rndAngleRange.x, rndAngleRange.y);
                    transform.rotation = Quaternion.Euler(0, 0, val);
                }
                var matPresetComp = Game.Scene.GetComponent<PropMatPresetComponent>();
                if (matPresetComp)
                {
                    var matIdx = 0;
                    // Uses the same preset mapping as PropP: 稀有 to 2, 传说 to 3 and anything else to
                    // 1.
                    switch (generatedRarityType)
                    {
                        case EItemRarityType.稀有:
                            matIdx = 2;
                            break;
                        case EItemRarityType.传说:
                            matIdx = 3;
                            break;
                        default:
                            matIdx = 1;
                            break;
                    }
                    var mat = matPresetComp.GetPropMat(matIdx);
                    spriteRenderer.material = mat;
                }
                return true;
            }
            return false;
        }

        protected virtual void OnDestroy()
        {
            collidedPointCahce = null;
            notFull            = null;
            full               = null;
        }

        /// <summary>
        /// Passes each physics-step call on to the mover.
        /// </summary>
        public override void OnFixedUpdate()
        {
            moveType.OnFixedUpdate();
        }

        public override void OnCollided()
        {
            // Only the first contact counts; later contacts return at once.
            if (isCollided)
            {
                return;
            }
            isCollided = true;
            canvas?.gameObject.SetActive(false);
            moveSprite?.gameObject.SetActive(false);
            GetBonus();
            moveType.OnCollided();
        }

        public override void OnRemoveFromLast()
        {
            gameObject.layer          = LayerNames.GetLayerInt("Default");
            ssc.spriteShape = full;
        }

        [Button("得到原始点坐标")]
        private void GetOriginPositonArr()
        {
            // Uses ssc if it is set, and otherwise looks up the controller on this GameObject.
            ssc = ssc??GetComponent<SpriteShapeController>();
            if (ssc)
            {
                var     spline     = ssc.spline;
                // All three arrays are sized to the spline's point count, so index i in each array
                // refers to the same point.
                Vector2[] posArr     = new Vector2[spline.GetPointCount()];
                Vector2[] leftArr    = new Vector2[spline.GetPointCount()];
                Vector2[] rightArr   = new Vector2[spline.GetPointCount()];
                for (int i = 0; i < spline.GetPointCount(); i++)
                {
                    posArr[i]   = spline.GetPosition(i);
                    leftArr[i]  = spline.GetLeftTangent(i);
                    rightArr[i] = spline.GetRightTangent(i);
                }
                sscOriginPositonArr   = posArr;
                sscLeftPositonArr  = leftArr;
                sscRightPositonArr = rightArr;
            }
        }

        [Button("设置缩放后的坐标")]
        private void SetSSCPositionArr()
        {
            ssc = ssc ?? GetComponent<SpriteShapeController>();
            // Needs a prior capture. The left and right arrays must be at least as long as the
            // positions, which the capture button ensures, and the spline must still have that
            // many points.
            if (ssc && sscOriginPositonArr != null)
            {
                var    spline = ssc.spline;
                for (int i = 0; i < sscOriginPositonArr.Length; i++)
                {
                    // Each coordinate is multiplied from the captured original, not from the
                    // current spline, so pressing twice gives the same result; for example, point
                    // (2,3) with scaler (1.5,2) becomes (3,6) every time.
                    Vector2 posVec2     = new Vector2(sscOriginPositonArr[i].x * sscPositionScaler.x, sscOriginPositonArr[i].y * sscPositionScaler.y);
                    Vector2 leftTangent  = new Vector2(sscLeftPositonArr[i].x  * sscPositionScaler.x, sscLeftPositonArr[i].y * sscPositionScaler.y);
                    Vector2 rightTangent = new Vector2(sscRightPositonArr[i].x * sscPositionScaler.x, sscRightPositonArr[i].y * sscPositionScaler.y);
                    spline.SetPosition(i, posVec2);
                    spline.SetLeftTangent(i, leftTangent);
                    spline.SetRightTangent(i, rightTangent);
                }
            }
        }

        [Button("设置偏移后的坐标")]
        private void SetSSCOffsetArr()
        {
            ssc = ssc ?? GetComponent<SpriteShapeController>();
            if (ssc && sscOriginPositonArr != null)
            {
                var    spline = ssc.spline;
                // Each position becomes the captured original plus the offset, which drops any
                // earlier scaling of positions; tangents keep their current values.
                for (int i = 0; i < sscOriginPositonArr.Length; i++)
                {
                    Vector2 posVec2     = new Vector2(sscOriginPositonArr[i].x + sscOffset.x, sscOriginPositonArr[i].y + sscOffset.y);
                    spline.SetPosition(i, posVec2);
                }
            }
        }

        [System.Serializable]
        public struct EItemRarityTypePair
        {
            public EItemRarityType rarityType;
            public int             weight;
        }
    }
}
