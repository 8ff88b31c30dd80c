/*
 * Shared base for sprite-based props. Awake caches the renderer, the rigidbody and the
 * PropTranslate mover. Start then rolls a rarity, computes the reward, optionally rotates the prop
 * and applies a rarity-specific material. Shape subclasses override InitBySettings, call this
 * version first and add their sizing only when it returns true. The applied material also drives
 * mainColor, and OnRemoveFromLast swaps in the full sprite.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace ETModel
{
    /// <summary>
    /// 带图片的道具
    /// </summary>
    public abstract class PropP : PropPBase
    {
        /// <summary>
        /// Holds the sprite the renderer had at Awake; full is the sprite shown after
        /// OnRemoveFromLast.
        /// </summary>
        protected Sprite     notFull;
        public    Sprite     full;
        public    Rigidbody2D rb;
        public    SpriteRenderer spriteRenderer;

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
        /// Reads a colour from whichever material InitBySettings assigned: _HdrColor for 传说 and
        /// _OutlineColor for every other rarity.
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
            spriteRenderer = GetComponent<SpriteRenderer>();
            notFull        = spriteRenderer.sprite;
            rb             = GetComponent<Rigidbody2D>();
            moveType       = GetComponent<PropTranslate>();
            // When the game is not initialised, the prop only caches its own components, and
            // canvas, bonus text and moveSprite keep their inspector values.
            if (!Game.isInited)
            {
                return;
            }
            // The canvas is searched among the parent's descendants, inactive ones included.
            canvas = transform.parent.GetComponentInChildren<Canvas>(true);
            if (canvas)
            {
                canvas.worldCamera = Game.UnitComponent.GetEntity<MainCameraEt>().camera;
                bonusAmountText    = canvas.transform.Find("mBonusAmountText")?.GetComponent<Text>();
                moveSprite         = transform.Find("MoveSprite").GetComponent<SpriteRenderer>();
            }
        }

        protected virtual void Start()
        {
            // Start runs after every Awake, so the collider references that subclasses cache are
            // set before InitBySettings sizes them.
            if (!Game.isInited)
            {
                return;
            }
            InitBySettings();
        }

        public virtual bool InitBySettings()
        {
            // Without a PlayerEt, nothing is configured and false is returned, which also stops
            // subclass sizing.
            var playerEt = Game.UnitComponent.GetEntity<PlayerEt>();
            if (playerEt)
            {
                var levelConfig = playerEt.levelCfg;
                // Both branches make the same weighted pick; the flag only decides whether the
                // weights are first overwritten from the level config.
                if (isRndRarity)
                {
                    for (int i = 0; i < this.rarityTypeArr.Length; i++)
                    {
                        // Only indices 0 to 4 take weights from the level config, and any further
                        // entries keep their inspector weights.
                        if (i <= 4)
                        {
                            this.rarityTypeArr[i].weight = levelConfig.rarityWeightArr[i];
                        }
                    }
                    generatedRarityType = this.rarityTypeArr.WeightRandom(x => x.weight).rarityType;
                }
                else
                {
                    generatedRarityType = this.rarityTypeArr.WeightRandom(x => x.weight).rarityType;
                }
                // The reward is the rarity's enum value times the level ratio, floored; for
                // example, a value of 2 with a ratio of 1.5 gives 3.
                rewardAmount                 = Mathf.FloorToInt((int)generatedRarityType * levelConfig.propEnegyRatio);
                // bonusAmountText is filled by Awake only when a canvas holding mBonusAmountText
                // was found.
                if (bonusAmountText)
                {
                    bonusAmountText.text = rewardAmount.ToString();
                }
                if (isRndRotate)
                {
                    float val = Random.Range(rndAngleRange.x, rndAngleRange.y);
                    transform.rotation = Quaternion.Euler(0, 0, val);
                }
                var matPresetComp = Game.Scene.GetComponent<PropMatPresetComponent>();
                if (matPresetComp)
                {
                    var matIdx = 0;
                    // 稀有 maps to preset 2, 传说 to 3 and every other rarity to 1, so index 0 is
                    // never requested.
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

        protected virtual void FixedUpdate()
        {
            // Keeps the reward canvas on the prop each physics step, shifted 2 units along x when
            // the mover is a PropTranslate_Stretch.
            if (!(moveType is PropTranslate_Stretch))
            {
                canvas.transform.position = this.transform.position;
            }
            else
            {
                canvas.transform.position = this.transform.position + new Vector3(2, 0, 0);
            }
        }

        public override void OnRemoveFromLast()
        {
            gameObject.layer          = LayerNames.GetLayerInt("Default");
            spriteRenderer.sprite = full;
        }

        /// <summary>
        /// Inspector pair of a rarity and the weight that WeightRandom reads for it.
        /// </summary>
        [System.Serializable]
        public struct EItemRarityTypePair
        {
            public EItemRarityType rarityType;
            public int             weight;
        }
    }
}
