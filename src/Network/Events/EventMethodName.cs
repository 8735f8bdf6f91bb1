/*
 * Attribute that ties a type to an event name string, exposed read-only as methodName.
 */
using System;

namespace Kiss.Network.Events
{
	[AttributeUsage(AttributeTargets.All)]
	public class EventMethodName : Attribute
	{
		public string methodName{get; private set;}
		public EventMethodName(string methodName)
		{
			this.methodName = methodName;
		}
	}
}
