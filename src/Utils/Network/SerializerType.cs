namespace Kiss.Utils.Network
{
	public enum SerializerType
	{
		Json,
		MsgPack
	}
}
