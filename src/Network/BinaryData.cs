/*
 * Empty marker attribute that may be placed on any kind of code element.
 */
using System;

namespace Kiss.Network
{
	[AttributeUsage(AttributeTargets.All)]
	public class BinaryData : Attribute
	{
	}
}
