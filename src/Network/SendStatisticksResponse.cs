/*
 * Empty reply type for the statistics call; nothing is read from it.
 */
using Newtonsoft.Json;

namespace Kiss.Network
{
	public class SendStatisticksResponse
	{
	}
}
