using System.Runtime.CompilerServices;

namespace ETModel
{
    /// <summary>
    /// Return type of fire-and-forget async methods: the method runs at once up to its first
    /// pending await and goes on by itself; an exception it throws is logged by its builder.
    /// Coroutine() only says so at the call site.
    /// </summary>
    [AsyncMethodBuilder(typeof(AsyncETVoidMethodBuilder))]
    public struct ETVoid
    {
        public void Coroutine()
        {
        }
    }
}
