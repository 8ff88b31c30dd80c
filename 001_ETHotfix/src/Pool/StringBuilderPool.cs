/*
 * Static shortcuts to the shared default StringBuilder pool: Allocate rents an emptied builder,
 * and Free clears a builder and returns it. ReturnAndFree calls ForgetTrackedObject rather than
 * Free, and then returns the built text.
 */
using ETModel.Pool;

namespace ETHotfix.Pool
{
    using System.Text;

    public static class StringBuilderPool
    {
        public static StringBuilder Allocate()
        {
            return SharedPools.Default<StringBuilder>().AllocateAndClear();
        }

        public static void Free(StringBuilder builder)
        {
            SharedPools.Default<StringBuilder>().ClearAndFree(builder);
        }

        public static string ReturnAndFree(StringBuilder builder)
        {
            SharedPools.Default<StringBuilder>().ForgetTrackedObject(builder, null);
            return builder.ToString();
        }
    }
}
