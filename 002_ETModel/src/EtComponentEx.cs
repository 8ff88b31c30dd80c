/*
 * Creates an ETCancellationTokenSource as a child of the given component through
 * ComponentFactory.CreateWithParent.
 */
namespace ETModel
{
    public static class EtComponentEx
    {
        public static ETCancellationTokenSource CreateCancelTokenSouce(this EtComponent comp)
        {
            return ComponentFactory.CreateWithParent<ETCancellationTokenSource>(comp, true);
        }
    }
}
