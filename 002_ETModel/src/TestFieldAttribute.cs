/*
 * Attribute with no data that may be placed only on fields and properties.
 */
using System;

namespace ETModel
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class TestFieldAttribute : Attribute
    {
        public TestFieldAttribute()
        {
        }
    }
}
