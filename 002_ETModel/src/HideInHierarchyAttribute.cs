using System;

namespace ETModel
{
    /// <summary>
    /// A component type so marked gets no GameObject of its own at construction: it adopts one
    /// (EtEntity.SetHierachyGo, or by setting GameObject), or has none.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class HideInHierarchyAttribute : Attribute
    {
    }
}
