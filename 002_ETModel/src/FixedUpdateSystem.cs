/*
 * Adapts a typed FixedUpdate to the untyped IFixedUpdateSystem by casting each object to T.
 */
using System;

namespace ETModel
{
    public abstract class FixedUpdateSystem<T> : IFixedUpdateSystem
    {
        public abstract void FixedUpdate(T self);

        public void Run(object o)
        {
            this.FixedUpdate((T)o);
        }

        public Type Type()
        {
            return typeof(T);
        }
    }
}
