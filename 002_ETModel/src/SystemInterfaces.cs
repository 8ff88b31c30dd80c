/*
 * These are the contracts the event system calls systems through. Type names the component a
 * system serves, and each Run takes that component as object, which generic bases such as
 * UpdateSystem<T> cast back. The IAwake forms carry zero to three awake arguments.
 */
using System;

namespace ETModel
{
    /// <summary>
    /// Every system names the component type it serves.
    /// </summary>
    public interface IObjectSystem
    {
        Type Type();
    }

    public interface IAwakeSystem : IObjectSystem
    {
    }

    public interface IAwake
    {
        void Run(object o);
    }

    public interface IAwake<A>
    {
        void Run(object o, A a);
    }

    public interface IAwake<A, B>
    {
        void Run(object o, A a, B b);
    }

    public interface IAwake<A, B, C>
    {
        void Run(object o, A a, B b, C c);
    }

    public interface IUpdateSystem : IObjectSystem
    {
        void Run(object o);
    }

    public interface ILateUpdateSystem : IObjectSystem
    {
        void Run(object o);
    }

    public interface IFixedUpdateSystem : IObjectSystem
    {
        void Run(object o);
    }
}
