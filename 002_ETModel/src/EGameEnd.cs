/*
 * Ways a game run can end; the first member is the default, value 0.
 */
namespace ETModel
{
    public enum EGameEnd
    {
        无,
        小于六秒退出,
        胜利,
        能量耗尽失败,
        退出,
    }
}
