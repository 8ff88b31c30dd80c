using System;
namespace ETModel
{
	/// <summary>
	/// Marker for classes and structs; it carries no data at all.
	/// </summary>
	[AttributeUsageAttribute(AttributeTargets.Class | AttributeTargets.Struct)]
	public class TestClassAttribute : Attribute
	{
		public TestClassAttribute()
		{
		}
	}
}
