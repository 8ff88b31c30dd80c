/*
 * Static shortcuts over the default StringBuilder pool from SharedPools. ReturnAndFree reads the
 * text before freeing, because freeing clears the builder.
 */
using System.Text;

namespace ETModel.Pool
{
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
			string result = builder.ToString();
			Free(builder);
			return result;
		}
	}
}
