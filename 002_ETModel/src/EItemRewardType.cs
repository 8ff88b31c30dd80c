/*
 * Kinds of reward an item can give, valued 0 to 2 in order.
 */
namespace ETModel
{
    public enum EItemRewardType
    {
        能量,
        发射速度,
        钩子大小,
    }
}
