using System;

namespace ETModel
{
    /// <summary>
    /// Run every frame by Game.EventSystem.Update for each live component of type T.
    /// </summary>
    public abstract class UpdateSystem<T> : IUpdateSystem
    {
        public Type Type()
        {
            return typeof(T);
        }

        public void Run(object o)
        {
            this.Update((T)o);
        }

        public abstract void Update(T self);
    }
}
