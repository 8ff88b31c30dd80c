/*
 * Rarity tiers with the non-consecutive values 0, 1, 3, 5 and 10; casting gives those numbers, not
 * positions.
 */
namespace ETModel
{
    public enum EItemRarityType
    {
        无=0,          //权重
        普通=1,
        罕见=3,
        稀有=5,
        传说=10,
    }
}
