/*
 * Attribute with no data that may be placed only on classes and structs.
 */
using System;
namespace ETModel
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public class TestClassAttribute : Attribute
	{
		public TestClassAttribute()
		{
		}
	}
}
