/*
 * Base of the request types: each one gives its endpoint path and may override the default GET.
 */
using Kiss.Utils;

namespace Kiss.Network
{
	public abstract class ServerRequestBase
	{
		public abstract string requestName { get; }
		public virtual HTTPMethod httpMethod { get { return HTTPMethod.Get; } }
	}
}
