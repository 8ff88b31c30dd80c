using System;

namespace ETModel
{
    /// <summary>
    /// Run every frame by Game.EventSystem.LateUpdate for each live component of type T.
    /// </summary>
    public abstract class LateUpdateSystem<T> : ILateUpdateSystem
    {
        public Type Type()
        {
            return typeof(T);
        }

        public void Run(object o)
        {
            this.LateUpdate((T)o);
        }

        public abstract void LateUpdate(T self);
    }
}
