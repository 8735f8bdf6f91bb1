/*
 * Empty reply type for the chat send call; no fields are read from it.
 */
namespace Kiss.Network
{
	public class SendChatMessageResponse
	{
	}
}
