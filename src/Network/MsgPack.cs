using System;

namespace Kiss.Network
{
	/// <summary>
	/// Будут маршализоваться только атрибуты класса,
	/// помеченные атрибутом <see cref="Network.MsgPack"/> и <see cref="DataMember"/>
	/// </summary>
	[AttributeUsage( AttributeTargets.All, AllowMultiple = false, Inherited = true )]
	public class MsgPack : System.Attribute
	{
		
	}
}
