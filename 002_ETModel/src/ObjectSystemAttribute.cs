using System;

namespace ETModel
{
    /// <summary>
    /// Marks a system class (AwakeSystem, UpdateSystem, LateUpdateSystem, FixedUpdateSystem) for
    /// EventSystem.Add to find; nested private classes count too.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ObjectSystemAttribute : Attribute
    {
    }
}
