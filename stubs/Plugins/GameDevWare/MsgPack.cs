// Stands in for GameDevWare's MsgPack serializer: the MessagePack package reads the data, Newtonsoft maps it onto the type.
using System.IO;
using MessagePack;
using Newtonsoft.Json;

namespace GameDevWare.Serialization
{
	public static class MsgPack
	{
		public static T Deserialize<T>(Stream msgPackInput)
		{
			var bytes = new MemoryStream();
			msgPackInput.CopyTo(bytes);
			return JsonConvert.DeserializeObject<T>(MessagePackSerializer.ConvertToJson(bytes.ToArray()));
		}
	}
}
