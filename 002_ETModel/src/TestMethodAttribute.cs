/*
 * Attribute with no data that may be placed only on methods.
 */
using System;

namespace ETModel
{
	
	[AttributeUsage(AttributeTargets.Method)]
	public class TestMethodAttribute: Attribute
	{
		public TestMethodAttribute()
		{ 
		}
	}


}
