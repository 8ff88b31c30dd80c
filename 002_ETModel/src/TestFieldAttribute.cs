using System;

namespace ETModel
{
    /// <summary>
    /// Marker for fields and properties; it carries no data at all.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Field | AttributeTargets.Property)]
    public class TestFieldAttribute : Attribute
    {
        public TestFieldAttribute()
        {
        }
    }
}
